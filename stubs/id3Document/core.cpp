// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: error texts, the library version, the collections and the result objects.
#include "engine.h"

// --- Error texts ---

extern "C" __attribute__((visibility("default"))) const char* id3Document_GetDocumentErrorMessage(int code) {
    switch (code) {
    case 0: return "Successful operation, no error.";
    case -1: return "Insufficient buffer.";
    case -2: return "Resource does not exist in DLL.";
    case -11000: return "Base error for model error.";
    case -11999: return "Minimum value for model error.";
    case -11001: return "Invalid handle.";
    case -11002: return "Invalid parameter.";
    case -11004: return "Invalid pixel format.";
    case -11008: return "Invalid model path.";
    case -11009: return "Invalid document template path.";
    case -11020: return "Unloaded model.";
    case -11021: return "Unloaded document template.";
    case -11022: return "Unknown annotation.";
    case -11023: return "Invalid document template format.";
    case -11030: return "Insufficient frame numbers.";
    case -11039: return "Backend error.";
    case -11040: return "Inference backend error.";
    case -11041: return "Processing unit unavailable.";
    case -11056: return "Function not implemented.";
    case -3000: return "Base error for image error.";
    case -3999: return "Minimum value for image error.";
    case -3001: return "Invalid image handle.";
    case -3002: return "Invalid image parameter.";
    case -3003: return "Invalid image size.";
    case -3004: return "Mismatching pixel format.";
    case -3005: return "Key already exists.";
    case -3006: return "Key not found.";
    case -3007: return "Invalid image pixel format.";
    case -3008: return "Python errors.";
    case -3009: return "Image function not implemented.";
    case -3010: return "Image back-end error.";
    case -100: return "Base error for license error.";
    case -999: return "Minimum value for license error.";
    case -101: return "Null object in parameter.";
    case -102: return "Invalid license parameter.";
    case -103: return "License not found on hard disk.";
    case -104: return "License is malformed/corrupted.";
    case -105: return "License has expired.";
    case -106: return "License is not valid for this hardware.";
    case -107: return "License count limit was reached.";
    case -108: return "LibLicense module is missing some requirements.";
    case -109: return "Couldn't write license file on hard disk.";
    case -110: return "The license has run out of credit and requires refilling.";
    case -111: return "The provided serial code is invalid.";
    case -112: return "The provided user credentials is invalid.";
    case -113: return "The license has been revoked.";
    case -114: return "The license is blocked.";
    case -115: return "The license's issuing server could not be reached.";
    case -116: return "Another license issue has occurred.";
    case -117: return "A license-related file could not be read/written.";
    case -118: return "The device used is incompatible with the API.";
    default: return "Unknown error.";
    }
}

// --- Version of the stand-in ---

static const LibVersion version = {1, 0, 0};

API id3DocumentLibrary_GetVersion(char* libraryVersion, int* libraryVersionSize) {
    std::string text = std::to_string(version.major) + "." + std::to_string(version.minor) + "." +
                       std::to_string(version.build);
    return putString(text, libraryVersion, libraryVersionSize);
}

API id3DocumentLibrary_GetVersionEx(LibVersion* result) {
    if (!result) return DocInvalidParameter;
    *result = version;
    return Ok;
}

// --- Lists: items are stored as copies and handed out as copies ---

static int checkIndex(size_t count, int index) {
    if (index < 0 || (size_t)index >= count) return DocInvalidParameter;
    return Ok;
}

// Members that all lists and dictionaries share, whatever their items are.
#define COLLECTION_EXPORTS(PREFIX, TYPE)                                                   \
    OBJECT_EXPORTS(PREFIX, TYPE, DocInvalidHandle)                                         \
    API PREFIX##_Clear(void* list) {                                                       \
        if (!list) return DocInvalidHandle;                                                \
        static_cast<TYPE*>(list)->items.clear();                                           \
        return Ok;                                                                         \
    }                                                                                      \
    API PREFIX##_GetCount(void* list, int* count) {                                        \
        if (!list) return DocInvalidHandle;                                                \
        if (!count) return DocInvalidParameter;                                            \
        *count = (int)static_cast<TYPE*>(list)->items.size();                              \
        return Ok;                                                                         \
    }

// Members that all lists share, whatever their items are.
#define LIST_EXPORTS(PREFIX, TYPE)                                                         \
    COLLECTION_EXPORTS(PREFIX, TYPE)                                                       \
    API PREFIX##_RemoveAt(void* list, int index) {                                         \
        if (!list) return DocInvalidHandle;                                                \
        auto& items = static_cast<TYPE*>(list)->items;                                     \
        if (int status = checkIndex(items.size(), index)) return status;                   \
        items.erase(items.begin() + index);                                                \
        return Ok;                                                                         \
    }                                                                                      \
    API PREFIX##_Resize(void* list, int newSize) {                                         \
        if (!list) return DocInvalidHandle;                                                \
        if (newSize < 0) return DocInvalidParameter;                                       \
        static_cast<TYPE*>(list)->items.resize(newSize);                                   \
        return Ok;                                                                         \
    }

// Add, Get and Set of a list whose items are objects behind handles.
#define OBJECT_LIST_EXPORTS(PREFIX, TYPE, ITEM)                                            \
    LIST_EXPORTS(PREFIX, TYPE)                                                             \
    API PREFIX##_Add(void* list, void* item) {                                             \
        if (!list) return DocInvalidHandle;                                                \
        if (!item) return DocInvalidParameter;                                             \
        static_cast<TYPE*>(list)->items.push_back(*static_cast<ITEM*>(item));              \
        return Ok;                                                                         \
    }                                                                                      \
    API PREFIX##_Get(void* list, int index, void* item) {                                  \
        if (!list) return DocInvalidHandle;                                                \
        auto& items = static_cast<TYPE*>(list)->items;                                     \
        if (int status = checkIndex(items.size(), index)) return status;                   \
        if (!item) return DocInvalidParameter;                                             \
        *static_cast<ITEM*>(item) = items[index];                                          \
        return Ok;                                                                         \
    }                                                                                      \
    API PREFIX##_Set(void* list, int index, void* item) {                                  \
        if (!list) return DocInvalidHandle;                                                \
        auto& items = static_cast<TYPE*>(list)->items;                                     \
        if (int status = checkIndex(items.size(), index)) return status;                   \
        if (!item) return DocInvalidParameter;                                             \
        items[index] = *static_cast<ITEM*>(item);                                          \
        return Ok;                                                                         \
    }

OBJECT_LIST_EXPORTS(id3DocumentTextFieldList, TextFieldList, TextField)
OBJECT_LIST_EXPORTS(id3DocumentHologramAuthenticationResultList, HologramAuthenticationResultList,
                    HologramAuthenticationResult)

LIST_EXPORTS(id3DocumentStringList, StringList)

API id3DocumentStringList_Add(void* list, const char* item) {
    if (!list) return DocInvalidHandle;
    if (!item) return DocInvalidParameter;
    static_cast<StringList*>(list)->items.push_back(item);
    return Ok;
}

API id3DocumentStringList_Get(void* list, int index, char* item, int* itemSize) {
    if (!list) return DocInvalidHandle;
    auto& items = static_cast<StringList*>(list)->items;
    if (int status = checkIndex(items.size(), index)) return status;
    return putString(items[index], item, itemSize);
}

API id3DocumentStringList_Set(void* list, int index, const char* item) {
    if (!list) return DocInvalidHandle;
    auto& items = static_cast<StringList*>(list)->items;
    if (int status = checkIndex(items.size(), index)) return status;
    if (!item) return DocInvalidParameter;
    items[index] = item;
    return Ok;
}

LIST_EXPORTS(id3DocumentPointList, PointList)

API id3DocumentPointList_Add(void* list, const Point* item) {
    if (!list) return DocInvalidHandle;
    if (!item) return DocInvalidParameter;
    static_cast<PointList*>(list)->items.push_back(*item);
    return Ok;
}

API id3DocumentPointList_Get(void* list, int index, Point* item) {
    if (!list) return DocInvalidHandle;
    auto& items = static_cast<PointList*>(list)->items;
    if (int status = checkIndex(items.size(), index)) return status;
    if (!item) return DocInvalidParameter;
    *item = items[index];
    return Ok;
}

API id3DocumentPointList_Set(void* list, int index, const Point* item) {
    if (!list) return DocInvalidHandle;
    auto& items = static_cast<PointList*>(list)->items;
    if (int status = checkIndex(items.size(), index)) return status;
    if (!item) return DocInvalidParameter;
    items[index] = *item;
    return Ok;
}

// --- Dictionaries: keys in insertion order ---

// Members that both dictionaries share, whatever their values are.
#define DICT_EXPORTS(PREFIX, TYPE)                                                         \
    COLLECTION_EXPORTS(PREFIX, TYPE)                                                       \
    API PREFIX##_GetKeys(void* dict, void* keys) {                                         \
        if (!dict || !keys) return DocInvalidHandle;                                       \
        auto& names = static_cast<StringList*>(keys)->items;                               \
        names.clear();                                                                     \
        for (auto& item : static_cast<TYPE*>(dict)->items) names.push_back(item.first);    \
        return Ok;                                                                         \
    }                                                                                      \
    API PREFIX##_ContainsKey(void* dict, const char* key, int* result) {                   \
        if (!dict) return DocInvalidHandle;                                                \
        if (!key || !result) return DocInvalidParameter;                                   \
        *result = static_cast<TYPE*>(dict)->find(key) != nullptr;                          \
        return Ok;                                                                         \
    }                                                                                      \
    API PREFIX##_Remove(void* dict, const char* key) {                                     \
        if (!dict) return DocInvalidHandle;                                                \
        if (!key) return DocInvalidParameter;                                              \
        auto& items = static_cast<TYPE*>(dict)->items;                                     \
        for (auto it = items.begin(); it != items.end(); ++it)                             \
            if (it->first == key) { items.erase(it); return Ok; }                          \
        return ImgKeyNotFound;                                                             \
    }

DICT_EXPORTS(id3DocumentStringDict, StringDict)

API id3DocumentStringDict_Add(void* dict, const char* key, const char* item) {
    if (!dict) return DocInvalidHandle;
    if (!key || !item) return DocInvalidParameter;
    auto* values = static_cast<StringDict*>(dict);
    if (values->find(key)) return ImgKeyAlreadyExists;
    values->items.emplace_back(key, item);
    return Ok;
}

API id3DocumentStringDict_Get(void* dict, const char* key, char* item, int* itemSize) {
    if (!dict) return DocInvalidHandle;
    if (!key) return DocInvalidParameter;
    std::string* value = static_cast<StringDict*>(dict)->find(key);
    if (!value) return ImgKeyNotFound;
    return putString(*value, item, itemSize);
}

// Set replaces the value of a key, or adds the key when it is not there.
API id3DocumentStringDict_Set(void* dict, const char* key, const char* item) {
    if (!dict) return DocInvalidHandle;
    if (!key || !item) return DocInvalidParameter;
    auto* values = static_cast<StringDict*>(dict);
    if (std::string* value = values->find(key)) *value = item;
    else values->items.emplace_back(key, item);
    return Ok;
}

DICT_EXPORTS(id3DocumentInfoDictionary, DocumentInfoDictionary)

API id3DocumentInfoDictionary_Add(void* dict, const char* key, void* item) {
    if (!dict) return DocInvalidHandle;
    if (!key || !item) return DocInvalidParameter;
    auto* values = static_cast<DocumentInfoDictionary*>(dict);
    if (values->find(key)) return ImgKeyAlreadyExists;
    values->items.emplace_back(key, *static_cast<DocumentInfo*>(item));
    return Ok;
}

API id3DocumentInfoDictionary_Get(void* dict, const char* key, void* item) {
    if (!dict) return DocInvalidHandle;
    if (!key || !item) return DocInvalidParameter;
    DocumentInfo* value = static_cast<DocumentInfoDictionary*>(dict)->find(key);
    if (!value) return ImgKeyNotFound;
    *static_cast<DocumentInfo*>(item) = *value;
    return Ok;
}

API id3DocumentInfoDictionary_Set(void* dict, const char* key, void* item) {
    if (!dict) return DocInvalidHandle;
    if (!key || !item) return DocInvalidParameter;
    auto* values = static_cast<DocumentInfoDictionary*>(dict);
    const DocumentInfo& info = *static_cast<DocumentInfo*>(item);
    if (DocumentInfo* value = values->find(key)) *value = info;
    else values->items.emplace_back(key, info);
    return Ok;
}

// --- Result objects ---

static int putPoints(const std::vector<Point>& points, void* list) {
    if (!list) return DocInvalidParameter;
    static_cast<PointList*>(list)->items = points;
    return Ok;
}

OBJECT_EXPORTS(id3DocumentInfo, DocumentInfo, DocInvalidHandle)
VALUE_GETTER(id3DocumentInfo, DocumentInfo, Category, int, category)
STRING_GETTER(id3DocumentInfo, DocumentInfo, Country, country)
STRING_GETTER(id3DocumentInfo, DocumentInfo, Date, date)
STRING_GETTER(id3DocumentInfo, DocumentInfo, Description, description)
VALUE_GETTER(id3DocumentInfo, DocumentInfo, Format, int, format)
STRING_GETTER(id3DocumentInfo, DocumentInfo, Identifier, identifier)
VALUE_GETTER(id3DocumentInfo, DocumentInfo, MrzType, int, mrzType)
STRING_GETTER(id3DocumentInfo, DocumentInfo, Name, name)
VALUE_GETTER(id3DocumentInfo, DocumentInfo, PageNumber, int, pageNumber)

OBJECT_EXPORTS(id3DetectedDocument, DetectedDocument, DocInvalidHandle)
VALUE_GETTER(id3DetectedDocument, DetectedDocument, Confidence, int, confidence)
VALUE_GETTER(id3DetectedDocument, DetectedDocument, Orientation, Orientation, orientation)

API id3DetectedDocument_GetBounds(void* document, void* bounds) {
    if (!document) return DocInvalidHandle;
    return putPoints(static_cast<DetectedDocument*>(document)->bounds, bounds);
}

API id3DetectedDocument_SetBounds(void* document, void* bounds) {
    if (!document) return DocInvalidHandle;
    if (!bounds) return DocInvalidParameter;
    static_cast<DetectedDocument*>(document)->bounds = static_cast<PointList*>(bounds)->items;
    return Ok;
}

API id3DetectedDocument_GetInfo(void* document, void* info) {
    if (!document) return DocInvalidHandle;
    if (!info) return DocInvalidParameter;
    *static_cast<DocumentInfo*>(info) = static_cast<DetectedDocument*>(document)->info;
    return Ok;
}

OBJECT_EXPORTS(id3DocumentTextField, TextField, DocInvalidHandle)
VALUE_GETTER(id3DocumentTextField, TextField, Bounds, Rect, bounds)
VALUE_GETTER(id3DocumentTextField, TextField, Confidence, float, confidence)
STRING_GETTER(id3DocumentTextField, TextField, Name, name)
STRING_GETTER(id3DocumentTextField, TextField, Value, value)

OBJECT_EXPORTS(id3DocumentMrzReadingResult, MrzReadingResult, DocInvalidHandle)
VALUE_GETTER(id3DocumentMrzReadingResult, MrzReadingResult, Confidence, float, confidence)
STRING_GETTER(id3DocumentMrzReadingResult, MrzReadingResult, Mrz, mrz)
VALUE_GETTER(id3DocumentMrzReadingResult, MrzReadingResult, MrzType, int, mrzType)

API id3DocumentMrzReadingResult_GetBounds(void* result, void* bounds) {
    if (!result) return DocInvalidHandle;
    return putPoints(static_cast<MrzReadingResult*>(result)->bounds, bounds);
}

OBJECT_EXPORTS(id3DocumentHologramAuthenticationResult, HologramAuthenticationResult, DocInvalidHandle)
VALUE_GETTER(id3DocumentHologramAuthenticationResult, HologramAuthenticationResult, Bounds, Rect, bounds)
VALUE_GETTER(id3DocumentHologramAuthenticationResult, HologramAuthenticationResult, CorrelationScore, float, correlationScore)
STRING_GETTER(id3DocumentHologramAuthenticationResult, HologramAuthenticationResult, HologramName, hologramName)
VALUE_GETTER(id3DocumentHologramAuthenticationResult, HologramAuthenticationResult, VariationScore, float, variationScore)

// --- Image buffer: bytes that an image was encoded or converted into ---

OBJECT_EXPORTS(id3DocumentImageBuffer, ImageBuffer, ImgInvalidHandle)

API id3DocumentImageBuffer_GetData(void* buffer, unsigned char* data, int* dataSize) {
    if (!buffer) return ImgInvalidHandle;
    auto& bytes = static_cast<ImageBuffer*>(buffer)->data;
    return putBytes(bytes.data(), (int)bytes.size(), data, dataSize, ImgInvalidParameter);
}

API id3DocumentImageBuffer_GetPixels(void* buffer, unsigned char** pixels) {
    if (!buffer) return ImgInvalidHandle;
    if (!pixels) return ImgInvalidParameter;
    *pixels = static_cast<ImageBuffer*>(buffer)->data.data();
    return Ok;
}
