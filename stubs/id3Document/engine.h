// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This header holds what every part of the stand-in shares: status codes, the plain objects that
// the wrapper's handles point to, and the helpers for the calling rules of the engine contract.
#pragma once

#include <algorithm>
#include <cmath>
#include <cstdint>
#include <cstring>
#include <fstream>
#include <iterator>
#include <string>
#include <utility>
#include <vector>

#define API extern "C" __attribute__((visibility("default"))) int

// Codes of the C# enums DocumentError, ImageError and LicenseError.
enum Status : int {
    Ok = 0,
    InsufficientBuffer = -1,
    DocInvalidHandle = -11001,
    DocInvalidParameter = -11002,
    DocInvalidModelPath = -11008,
    DocInvalidTemplatePath = -11009,
    DocUnloadedModel = -11020,
    DocUnloadedTemplate = -11021,
    DocUnknownAnnotation = -11022,
    DocInvalidTemplateFormat = -11023,
    DocInsufficientFrameNumber = -11030,
    DocBackendError = -11039,
    DocProcessingUnitUnavailable = -11041,
    ImgInvalidHandle = -3001,
    ImgInvalidParameter = -3002,
    ImgSizeMismatch = -3003,
    ImgPixelFormatMismatch = -3004,
    ImgKeyAlreadyExists = -3005,
    ImgKeyNotFound = -3006,
    ImgInvalidPixelFormat = -3007,
    LicInvalidParameter = -102,
    LicLicenseNotFound = -103,
    LicInvalidLicense = -104,
    LicInvalidSerial = -111,
    LicInvalidCredentials = -112,
    LicDeviceNotCompatible = -118,
};

// PixelFormat values.
enum Format : int {
    FmtUndefined = 0, FmtGray8 = 10, FmtGray16 = 20, FmtGrayFloat = 25, FmtBgr = 30, FmtRgb = 31,
    FmtBgra = 32, FmtRgba = 33, FmtNv12 = 40, FmtI420 = 41, FmtYuy2 = 42, FmtYv12 = 43,
};

struct Point { int x, y; };
// Same layout as the C# Rectangle: BottomLeft, BottomRight, TopLeft, TopRight.
struct Rect { Point bottomLeft, bottomRight, topLeft, topRight; };
struct LibVersion { int major, minor, build; };
struct Orientation { float pitch, roll, yaw; };

struct Image {
    int width = 0, height = 0, format = FmtUndefined;
    std::vector<uint8_t> pixels;  // rows packed: stride = width * bytes per pixel
};

struct ImageBuffer { std::vector<uint8_t> data; };

struct DocumentInfo {
    std::string country, date, description, identifier, name;
    int category = 0, format = 0, mrzType = 0, pageNumber = 0;
};

struct DetectedDocument {
    std::vector<Point> bounds;
    int confidence = 0;
    DocumentInfo info;
    Orientation orientation{};
};

struct TextField {
    std::string name, value;
    Rect bounds{};
    float confidence = 0;
};

struct MrzReadingResult {
    std::vector<Point> bounds;
    float confidence = 0;
    std::string mrz;
    int mrzType = 0;
};

struct HologramAuthenticationResult {
    std::string hologramName;
    Rect bounds{};
    float correlationScore = 0, variationScore = 0;
};

template <class T> struct List { std::vector<T> items; };
using StringList = List<std::string>;
using PointList = List<Point>;
using TextFieldList = List<TextField>;
using HologramAuthenticationResultList = List<HologramAuthenticationResult>;

template <class T> struct Dict {
    std::vector<std::pair<std::string, T>> items;  // insertion order
    T* find(const std::string& key) {
        for (auto& item : items)
            if (item.first == key) return &item.second;
        return nullptr;
    }
};
using StringDict = Dict<std::string>;
using DocumentInfoDictionary = Dict<DocumentInfo>;

// Buffer protocol: a NULL buffer or one too small gets the needed size and -1.
inline int putBytes(const void* source, int count, void* buffer, int* size, int invalidParameter) {
    if (!size) return invalidParameter;
    if (!buffer || *size < count) { *size = count; return InsufficientBuffer; }
    if (count) std::memcpy(buffer, source, count);
    *size = count;
    return Ok;
}

inline int putString(const std::string& text, char* buffer, int* size, int invalidParameter = DocInvalidParameter) {
    return putBytes(text.data(), (int)text.size(), buffer, size, invalidParameter);
}

inline Rect boxRect(int left, int top, int right, int bottom) {
    return {{left, bottom}, {right, bottom}, {left, top}, {right, top}};
}

// The axis-aligned box around a rectangle's four corners: left, top, right, bottom (inclusive).
inline void boundingBox(const Rect& rect, int box[4]) {
    const Point corners[4] = {rect.bottomLeft, rect.bottomRight, rect.topLeft, rect.topRight};
    box[0] = box[2] = corners[0].x, box[1] = box[3] = corners[0].y;
    for (const Point& p : corners) {
        box[0] = std::min(box[0], p.x), box[2] = std::max(box[2], p.x);
        box[1] = std::min(box[1], p.y), box[3] = std::max(box[3], p.y);
    }
}

// The text without the spaces, tabs and carriage returns at its ends.
inline std::string trim(const std::string& text) {
    const size_t start = text.find_first_not_of(" \t\r");
    if (start == std::string::npos) return "";
    return text.substr(start, text.find_last_not_of(" \t\r") - start + 1);
}

// The bytes of a whole file; false when it cannot be read.
inline bool readFile(const char* path, std::string& bytes) {
    std::ifstream file(path, std::ios::binary);
    if (!file) return false;
    bytes.assign(std::istreambuf_iterator<char>(file), std::istreambuf_iterator<char>());
    return !file.bad();
}

// Initialize and Dispose of an object type.
#define LIFETIME_EXPORTS(PREFIX, TYPE, INVALID_HANDLE)                                     \
    API PREFIX##_Initialize(void** handle) {                                               \
        if (!handle) return INVALID_HANDLE;                                                \
        *handle = new TYPE();                                                              \
        return Ok;                                                                         \
    }                                                                                      \
    API PREFIX##_Dispose(void** handle) {                                                  \
        if (!handle) return INVALID_HANDLE;                                                \
        delete static_cast<TYPE*>(*handle);                                                \
        *handle = nullptr;                                                                 \
        return Ok;                                                                         \
    }

// Initialize, Dispose and CopyTo of an object type.
#define OBJECT_EXPORTS(PREFIX, TYPE, INVALID_HANDLE)                                       \
    LIFETIME_EXPORTS(PREFIX, TYPE, INVALID_HANDLE)                                         \
    API PREFIX##_CopyTo(void* source, void* destination) {                                 \
        if (!source || !destination) return INVALID_HANDLE;                               \
        *static_cast<TYPE*>(destination) = *static_cast<TYPE*>(source);                    \
        return Ok;                                                                         \
    }

// A getter that copies one field of an object out by value.
#define VALUE_GETTER(PREFIX, TYPE, NAME, VALUE_TYPE, FIELD)                              \
    API PREFIX##_Get##NAME(void* handle, VALUE_TYPE* value) {                              \
        if (!handle) return DocInvalidHandle;                                              \
        if (!value) return DocInvalidParameter;                                            \
        *value = static_cast<TYPE*>(handle)->FIELD;                                        \
        return Ok;                                                                         \
    }

// A getter that hands out one string field of an object through the buffer protocol.
#define STRING_GETTER(PREFIX, TYPE, NAME, FIELD)                                           \
    API PREFIX##_Get##NAME(void* handle, char* buffer, int* size) {                        \
        if (!handle) return DocInvalidHandle;                                              \
        return putString(static_cast<TYPE*>(handle)->FIELD, buffer, size);                 \
    }

// The getter, and the setter that takes any value, of a setting of a detector or reader.
#define SETTING_EXPORTS(PREFIX, TYPE, NAME, VALUE_TYPE, FIELD)                             \
    VALUE_GETTER(PREFIX, TYPE, NAME, VALUE_TYPE, FIELD)                                  \
    API PREFIX##_Set##NAME(void* handle, VALUE_TYPE value) {                               \
        if (!handle) return DocInvalidHandle;                                              \
        static_cast<TYPE*>(handle)->FIELD = value;                                         \
        return Ok;                                                                         \
    }

// --- Shared state of the engine (models and document templates) ---

struct Zone { std::string name; float left, top, right, bottom; };

struct DocumentTemplate {
    DocumentInfo info;
    std::vector<Zone> fields, holograms;
    bool hasFace = false;
    Zone face{};
};

// A template zone in the pixels of an image: left, top, right, bottom (inclusive).
inline void zonePixels(const Zone& zone, int width, int height, int box[4]) {
    box[0] = std::max(0, std::min((int)std::lround(zone.left * width), width - 1));
    box[1] = std::max(0, std::min((int)std::lround(zone.top * height), height - 1));
    box[2] = std::max(box[0], (int)std::lround(zone.right * width) - 1);
    box[3] = std::max(box[1], (int)std::lround(zone.bottom * height) - 1);
}

bool isModelLoaded(int model, int processingUnit);
// Copies the named template out of the registry; false when it is not loaded.
bool findTemplate(const char* name, DocumentTemplate& found);

// --- Image helpers shared by detection, reading and authentication ---

int bytesPerPixel(int format);
// Converts an image into another storable format (same format: a copy).
Image convertImage(const Image& source, int format);
// Grey values 0..255 of every pixel, row by row.
std::vector<float> greyPlane(const Image& image);
// Bilinear sample of channel values (in the stored unit) at a position; outside is 0.
void sampleBilinear(const Image& image, float x, float y, float* channels);
void storeChannels(Image& image, int x, int y, const float* channels);
// A box of an image; what falls outside the image is black.
Image cropImage(const Image& image, int left, int top, int width, int height);
// An image turned clockwise by an angle about its centre onto a width x height canvas centred on it:
// where a pixel of the canvas comes from in the image.
struct Turn {
    int width, height;
    double imageX, imageY, canvasX, canvasY, cosine, sine;
    Turn(const Image& image, double degrees, int width, int height)
        : width(width), height(height), imageX((image.width - 1) / 2.0), imageY((image.height - 1) / 2.0),
          canvasX((width - 1) / 2.0), canvasY((height - 1) / 2.0), cosine(std::cos(degrees * M_PI / 180)),
          sine(std::sin(degrees * M_PI / 180)) {}
    double sourceX(double x, double y) const { return imageX + (x - canvasX) * cosine + (y - canvasY) * sine; }
    double sourceY(double x, double y) const { return imageY - (x - canvasX) * sine + (y - canvasY) * cosine; }
};
// The image turned, sampled bilinearly; what comes from outside the image is black.
Image turnImage(const Image& image, const Turn& turn);
// Leptonica's copy of an image (8 bits grey or 32 bits colour), for the caller to destroy.
struct Pix* toPix(const Image& image);

// --- MRZ layouts, shared by the helper and the reader ---

// Reads 'O' as '0' in the fields that the type's layout keeps for digits, '0' as 'O' in those
// kept for letters (the lines written one after another).
std::string correctMrzCharacters(const std::string& joined, int type);
