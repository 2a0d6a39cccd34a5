// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: the licence calls. The stand-in holds no licence and can never hold one: there is no
// key and no licence file format that would validate, and the licence server that activation talks
// to is replaced by one that always refuses. Only the hardware codes are computed for real.
#include "engine.h"

#include <sys/statvfs.h>
#include <unistd.h>

#include <cstdio>
#include <fstream>
#include <initializer_list>

enum HardwareCodeType { LinuxOs = 3, WindowsUsb = 11 };

// FNV-1a, 64 bits, as 16 hex digits.
static std::string digest(const std::string& data) {
    uint64_t hash = 14695981039346656037ull;
    for (unsigned char c : data) hash = (hash ^ c) * 1099511628211ull;
    char text[17];
    std::snprintf(text, sizeof text, "%016llX", (unsigned long long)hash);
    return text;
}

static std::string machineIdentity() {
    for (const char* path : {"/etc/machine-id", "/var/lib/dbus/machine-id"}) {
        std::ifstream file(path);
        std::string id;
        if (file >> id && !id.empty()) return id;
    }
    char host[256] = {};
    gethostname(host, sizeof host - 1);
    return host;
}

#define REQUIRE(...)                                                   \
    for (const void* argument : std::initializer_list<const void*>{__VA_ARGS__}) \
        if (!argument) return LicInvalidParameter;

// --- Activation: the licence server's stand-in refuses every request; no file is written ---

API id3DocumentLicense_Activate(const char* hardwareCode, const char* login, const char* password,
                                const char* productReference, const char*, const char* path) {
    REQUIRE(hardwareCode, login, password, productReference, path)
    return LicInvalidCredentials;
}

API id3DocumentLicense_ActivateBuffer(const char* hardwareCode, const char* login, const char* password,
                                      const char* productReference, const char*, unsigned char*, int* size) {
    REQUIRE(hardwareCode, login, password, productReference, size)
    return LicInvalidCredentials;
}

API id3DocumentLicense_ActivateSerialKey(const char* hardwareCode, const char* serialKey, const char*, const char* path) {
    REQUIRE(hardwareCode, serialKey, path)
    return LicInvalidSerial;
}

API id3DocumentLicense_ActivateSerialKeyBuffer(const char* hardwareCode, const char* serialKey, const char*,
                                               unsigned char*, int* size) {
    REQUIRE(hardwareCode, serialKey, size)
    return LicInvalidSerial;
}

API id3DocumentLicense_ActivateActivationKey(const char* hardwareCode, const char* activationKey, const char*,
                                             const char* path) {
    REQUIRE(hardwareCode, activationKey, path)
    return LicInvalidSerial;
}

API id3DocumentLicense_ActivateActivationKeyBuffer(const char* hardwareCode, const char* activationKey, const char*,
                                                   unsigned char*, int* size) {
    REQUIRE(hardwareCode, activationKey, size)
    return LicInvalidSerial;
}

API id3DocumentLicense_Reactivate(const char* hardwareCode, const char* productReference, const char* path) {
    REQUIRE(hardwareCode, productReference, path)
    return LicLicenseNotFound;
}

API id3DocumentLicense_ReactivateBuffer(const char* hardwareCode, const char* productReference, unsigned char*,
                                        int* size) {
    REQUIRE(hardwareCode, productReference, size)
    return LicLicenseNotFound;
}

// --- Checks: no file or data is ever a valid licence ---

static int refuseLicenseFile(const char* path) {
    REQUIRE(path)
    return std::ifstream(path) ? LicInvalidLicense : LicLicenseNotFound;
}

static int refuseLicenseData(const unsigned char* data, int size) {
    if (!data || size <= 0) return LicInvalidParameter;
    return LicInvalidLicense;
}

API id3DocumentLicense_CheckLicense(const char* path, void*) { return refuseLicenseFile(path); }

API id3DocumentLicense_CheckLicenseBuffer(const unsigned char* data, int size, void*) {
    return refuseLicenseData(data, size);
}

API id3DocumentLicense_CheckLicenseWithCard(const char* path, unsigned char*, int* challengeSize) {
    REQUIRE(challengeSize)
    return refuseLicenseFile(path);
}

API id3DocumentLicense_CheckLicenseBufferWithCard(const unsigned char* data, int size, unsigned char*, int* challengeSize) {
    REQUIRE(challengeSize)
    return refuseLicenseData(data, size);
}

API id3DocumentLicense_FinalizeCheckLicenseWithCard(const unsigned char* cryptogram, int) {
    REQUIRE(cryptogram)
    return LicLicenseNotFound;
}

// --- With no licence, every question about it finds none ---

API id3DocumentLicense_CheckModule(const char* name) {
    REQUIRE(name)
    return LicLicenseNotFound;
}

API id3DocumentLicense_GetModuleValue(const char* name, int* value) {
    REQUIRE(name, value)
    return LicLicenseNotFound;
}

API id3DocumentLicense_GetModuleName(int, char*, int* size) {
    REQUIRE(size)
    return LicLicenseNotFound;
}

#define NO_LICENSE_GETTER(NAME, TYPE)  \
    API NAME(TYPE* result) {           \
        REQUIRE(result)                \
        return LicLicenseNotFound;     \
    }

NO_LICENSE_GETTER(id3DocumentLicense_GetLicenseType, int)
NO_LICENSE_GETTER(id3DocumentLicense_GetModuleCount, int)
NO_LICENSE_GETTER(id3DocumentLicense_GetRemainingDays, int)

#define NO_LICENSE_STRING(NAME)        \
    API NAME(char*, int* size) {       \
        REQUIRE(size)                  \
        return LicLicenseNotFound;     \
    }

NO_LICENSE_STRING(id3DocumentLicense_GetExpiryDate)
NO_LICENSE_STRING(id3DocumentLicense_GetLicenseFileHardwareCode)
NO_LICENSE_STRING(id3DocumentLicense_GetLicenseFileSerial)
NO_LICENSE_STRING(id3DocumentLicense_GetLicenseName)
NO_LICENSE_STRING(id3DocumentLicense_GetLicenseOwner)
NO_LICENSE_STRING(id3DocumentLicense_GetLicensePath)
NO_LICENSE_STRING(id3DocumentLicense_GetProductReference)

// --- Hardware codes, computed from this machine ---

API id3DocumentLicense_GetHostHardwareCode(int type, char* code, int* codeSize, void*) {
    REQUIRE(codeSize)
    if (type != LinuxOs) return LicDeviceNotCompatible;
    return putString(digest(machineIdentity()), code, codeSize, LicInvalidParameter);
}

API id3DocumentLicense_GetExternalDriveHardwareCode(int type, char* code, int* codeSize, const char* drivePath) {
    REQUIRE(codeSize, drivePath)
    if (type != WindowsUsb) return LicDeviceNotCompatible;
    struct statvfs drive;
    if (statvfs(drivePath, &drive) != 0) return LicInvalidParameter;
    return putString(digest("drive:" + std::to_string((unsigned long long)drive.f_fsid)), code, codeSize,
                     LicInvalidParameter);
}
