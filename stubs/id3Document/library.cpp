// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: loading models and document templates. The real engine runs neural networks from its
// model files; the stand-in runs none. It keeps which models are loaded (their bytes are read and
// kept) so that each job can ask for the model it needs, and it reads document templates in its
// own plain format:
//
//   Text, one `key=value` a line; '#' starts a comment; blank lines are skipped.
//   name=NAME                     the document name that the API uses (required)
//   identifier=, description=, country=, date=   free text
//   category=                     a DocumentCategory member name (Unknown, A, B, ... X)
//   format=                       a DocumentFormat member name (Unknown, A4, Id1, Id2, Galnerix)
//   mrz=                          an MrzType member name (None, Td1, ... FrenchId)
//   pages=                        a whole number
//   field=NAME left top right bottom      a text field to read (as often as needed)
//   face=left top right bottom            the face photo
//   hologram=NAME left top right bottom   a hologram zone (as often as needed)
//   Coordinates are fractions (0..1) of the aligned document's width and height.
#include "engine.h"

#include <map>
#include <mutex>
#include <sstream>

enum DocumentModel { DocumentDetector2A = 1001, DocumentDetector2B = 1002, MrzReader2A = 1102, OcrLatin2A = 1202 };
enum ProcessingUnit { Cpu = 0 };

static std::map<std::pair<int, int>, std::string> models;
static std::map<std::string, DocumentTemplate> templates;

static std::mutex& engineMutex() {
    static std::mutex mutex;
    return mutex;
}

bool isModelLoaded(int model, int processingUnit) {
    std::lock_guard<std::mutex> lock(engineMutex());
    return models.count({model, processingUnit}) != 0;
}

bool findTemplate(const char* name, DocumentTemplate& found) {
    std::lock_guard<std::mutex> lock(engineMutex());
    auto it = templates.find(name);
    if (it == templates.end()) return false;
    found = it->second;
    return true;
}

// --- Models ---

static int loadModel(std::string bytes, int model, int processingUnit) {
    if (processingUnit != Cpu) return DocProcessingUnitUnavailable;
    if (model != DocumentDetector2A && model != DocumentDetector2B && model != MrzReader2A && model != OcrLatin2A)
        return DocInvalidParameter;
    std::lock_guard<std::mutex> lock(engineMutex());
    models[{model, processingUnit}] = std::move(bytes);
    return Ok;
}

API id3DocumentLibrary_LoadModel(const char* path, int model, int processingUnit) {
    if (!path) return DocInvalidParameter;
    std::string bytes;
    if (!readFile(path, bytes)) return DocInvalidModelPath;
    return loadModel(std::move(bytes), model, processingUnit);
}

API id3DocumentLibrary_LoadModelBuffer(const char* buffer, int size, int model, int processingUnit) {
    if (!buffer || size <= 0) return DocInvalidParameter;
    return loadModel(std::string(buffer, size), model, processingUnit);
}

API id3DocumentLibrary_UnloadModel(int model, int processingUnit) {
    std::lock_guard<std::mutex> lock(engineMutex());
    return models.erase({model, processingUnit}) ? Ok : DocUnloadedModel;
}

// --- Document templates ---

static bool parseMember(const std::string& value, std::initializer_list<const char*> members, int& result,
                        int firstValue = 0) {
    int index = firstValue;
    for (const char* member : members) {
        if (value == member) {
            result = index;
            return true;
        }
        ++index;
    }
    return false;
}

static bool parseZone(std::istringstream& in, Zone& zone) {
    std::string rest;
    if (!(in >> zone.left >> zone.top >> zone.right >> zone.bottom) || (in >> rest)) return false;
    auto fraction = [](float f) { return f >= 0 && f <= 1; };
    return fraction(zone.left) && fraction(zone.top) && fraction(zone.right) && fraction(zone.bottom) &&
           zone.left < zone.right && zone.top < zone.bottom;
}

static bool parseLine(const std::string& key, const std::string& value, DocumentTemplate& result) {
    DocumentInfo& info = result.info;
    std::istringstream in(value);
    if (key == "name") info.name = value;
    else if (key == "identifier") info.identifier = value;
    else if (key == "description") info.description = value;
    else if (key == "country") info.country = value;
    else if (key == "date") info.date = value;
    else if (key == "category")
        return parseMember(value, {"Unknown", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "P",
                                   "S", "T", "V", "W", "X"}, info.category);
    else if (key == "format") return parseMember(value, {"Unknown", "A4", "Id1", "Id2", "Galnerix"}, info.format);
    else if (key == "mrz")
        return parseMember(value, {"None", "Td1", "Td2", "Td3", "DrivingLicense", "MrvA", "MrvB"}, info.mrzType) ||
               parseMember(value, {"Other", "FrenchId"}, info.mrzType, 100);
    else if (key == "pages") {
        std::string rest;
        return (in >> info.pageNumber) && !(in >> rest) && info.pageNumber >= 0;
    } else if (key == "face") {
        result.hasFace = true;
        return parseZone(in, result.face);
    } else if (key == "field" || key == "hologram") {
        Zone zone;
        if (!(in >> zone.name) || !parseZone(in, zone)) return false;
        (key == "field" ? result.fields : result.holograms).push_back(zone);
    } else {
        return false;
    }
    return true;
}

static int loadTemplate(const std::string& text) {
    DocumentTemplate result;
    std::istringstream lines(text);
    std::string line;
    while (std::getline(lines, line)) {
        line = trim(line.substr(0, line.find('#')));
        if (line.empty()) continue;
        const size_t equals = line.find('=');
        if (equals == std::string::npos) return DocInvalidTemplateFormat;
        if (!parseLine(trim(line.substr(0, equals)), trim(line.substr(equals + 1)), result))
            return DocInvalidTemplateFormat;
    }
    if (result.info.name.empty()) return DocInvalidTemplateFormat;
    std::lock_guard<std::mutex> lock(engineMutex());
    templates[result.info.name] = result;
    return Ok;
}

API id3DocumentLibrary_LoadDocumentTemplate(const char* path) {
    if (!path) return DocInvalidParameter;
    std::string text;
    if (!readFile(path, text)) return DocInvalidTemplatePath;
    return loadTemplate(text);
}

API id3DocumentLibrary_LoadDocumentTemplateBuffer(const char* buffer, int size) {
    if (!buffer || size <= 0) return DocInvalidParameter;
    return loadTemplate(std::string(buffer, size));
}

API id3DocumentLibrary_UnloadDocumentTemplate(const char* name) {
    if (!name) return DocInvalidParameter;
    std::lock_guard<std::mutex> lock(engineMutex());
    return templates.erase(name) ? Ok : DocUnloadedTemplate;
}
