// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: MrzReader and DocumentReader. Tesseract (English data) does the reading; the stand-in
// finds the zones and builds the results.
#include "engine.h"

#include <leptonica/allheaders.h>
#include <tesseract/capi.h>

#include <cmath>

enum { MrzReader2A = 1102, OcrLatin2A = 1202, Cpu = 0 };

struct OcrLine {
    std::string text;
    int left, top, right, bottom;  // inclusive pixels
    float confidence;
};

// Reads an image with tesseract; false when tesseract cannot start.
static bool recognise(const Image& image, const char* whitelist, int thresholdingMethod, TessPageSegMode mode,
                      std::vector<OcrLine>& lines, float& meanConfidence) {
    lines.clear();
    meanConfidence = 0;
    if (image.width <= 0 || image.height <= 0) return true;
    TessBaseAPI* api = TessBaseAPICreate();
    if (TessBaseAPIInit3(api, nullptr, "eng") != 0) {
        TessBaseAPIDelete(api);
        return false;
    }
    if (whitelist) TessBaseAPISetVariable(api, "tessedit_char_whitelist", whitelist);
    TessBaseAPISetVariable(api, "thresholding_method", std::to_string(thresholdingMethod).c_str());
    TessBaseAPISetPageSegMode(api, mode);
    const Image grey = convertImage(image, FmtGray8);
    TessBaseAPISetImage(api, grey.pixels.data(), grey.width, grey.height, 1, grey.width);
    TessBaseAPISetSourceResolution(api, 300);
    if (TessBaseAPIRecognize(api, nullptr) == 0) {
        meanConfidence = (float)TessBaseAPIMeanTextConf(api);
        if (TessResultIterator* it = TessBaseAPIGetIterator(api)) {
            do {
                char* text = TessResultIteratorGetUTF8Text(it, tesseract::RIL_TEXTLINE);
                if (!text) continue;
                OcrLine line{text, 0, 0, 0, 0, TessResultIteratorConfidence(it, tesseract::RIL_TEXTLINE)};
                TessDeleteText(text);
                TessPageIteratorBoundingBox(TessResultIteratorGetPageIteratorConst(it), tesseract::RIL_TEXTLINE, &line.left,
                                            &line.top, &line.right, &line.bottom);
                line.right -= 1, line.bottom -= 1;
                lines.push_back(line);
            } while (TessResultIteratorNext(it, tesseract::RIL_TEXTLINE));
            TessResultIteratorDelete(it);
        }
    }
    TessBaseAPIEnd(api);
    TessBaseAPIDelete(api);
    return true;
}

// --- MRZ reader ---

struct MrzReader {
    int binarizationMethod = 0;
    int model = MrzReader2A;
    int processingUnit = Cpu;
    int threadCount = 1;
};

#define MRZ_READER(handle) (*static_cast<MrzReader*>(handle))

LIFETIME_EXPORTS(id3DocumentMrzReader, MrzReader, DocInvalidHandle)

SETTING_EXPORTS(id3DocumentMrzReader, MrzReader, Model, int, model)
SETTING_EXPORTS(id3DocumentMrzReader, MrzReader, ProcessingUnit, int, processingUnit)
SETTING_EXPORTS(id3DocumentMrzReader, MrzReader, ThreadCount, int, threadCount)
VALUE_GETTER(id3DocumentMrzReader, MrzReader, BinarizationMethod, int, binarizationMethod)

// 0: Otsu, 1: Leptonica's Otsu, 2: Sauvola (tesseract's thresholding_method).
API id3DocumentMrzReader_SetBinarizationMethod(void* handle, int value) {
    if (!handle) return DocInvalidHandle;
    if (value < 0 || value > 2) return DocInvalidParameter;
    MRZ_READER(handle).binarizationMethod = value;
    return Ok;
}

enum MrzType { None = 0, Td1, Td2, Td3, DrivingLicense, MrvA, MrvB, FrenchId = 101 };

static const char* mrzAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789<";

// The type of the MRZ lines starting at `first`, and how many lines it takes; None when no MRZ
// starts there.
static int groupMrz(const std::vector<std::string>& candidates, size_t first, size_t& count) {
    auto lengthAt = [&](size_t i) { return i < candidates.size() ? candidates[i].size() : 0; };
    const std::string& line = candidates[first];
    if (line.size() == 44 && lengthAt(first + 1) == 44) {
        count = 2;
        return line[0] == 'V' ? MrvA : Td3;
    }
    if (line.size() == 36 && lengthAt(first + 1) == 36) {
        count = 2;
        return line.compare(0, 5, "IDFRA") == 0 ? FrenchId : line[0] == 'V' ? MrvB : Td2;
    }
    if (line.size() == 30 && lengthAt(first + 1) == 30 && lengthAt(first + 2) == 30) {
        count = 3;
        return Td1;
    }
    if (line.size() == 30 && line[0] == 'D') {
        count = 1;
        return DrivingLicense;
    }
    return None;
}

// The skew of the lines of a grey image in degrees, found by leptonica on the image made black and
// white; turning the image clockwise by it sets the lines level. 0 when none is found.
static float findSkew(const Image& grey) {
    PIX* pix = toPix(grey);
    PIX* binary = pixConvertTo1(pix, 128);
    l_float32 angle = 0, confidence = 0;
    if (!binary || pixFindSkew(binary, &angle, &confidence) != 0) angle = 0;
    pixDestroy(&binary);
    pixDestroy(&pix);
    return angle;
}

API id3DocumentMrzReader_ReadMrz(void* handle, void* image, void* result) {
    if (!handle || !result) return DocInvalidHandle;
    if (!image) return ImgInvalidHandle;
    const MrzReader& reader = MRZ_READER(handle);
    if (!isModelLoaded(reader.model, reader.processingUnit)) return DocUnloadedModel;
    // Read with the lines level; the bounds are turned back into the image's pixels.
    const Image grey = convertImage(*static_cast<Image*>(image), FmtGray8);
    const Turn turn(grey, findSkew(grey), grey.width, grey.height);
    std::vector<OcrLine> lines;
    float meanConfidence;
    if (!recognise(turnImage(grey, turn), mrzAlphabet, reader.binarizationMethod, tesseract::PSM_AUTO, lines, meanConfidence))
        return DocBackendError;

    // Lines that look like MRZ lines: only MRZ characters, 30, 36 or 44 of them.
    std::vector<std::string> candidates;
    std::vector<const OcrLine*> sources;
    for (const OcrLine& line : lines) {
        std::string text;
        for (char c : line.text)
            if (c != ' ' && c != '\n' && c != '\r') text += c;
        if ((text.size() == 30 || text.size() == 36 || text.size() == 44) &&
            text.find_first_not_of(mrzAlphabet) == std::string::npos) {
            candidates.push_back(text);
            sources.push_back(&line);
        }
    }
    MrzReadingResult& found = *static_cast<MrzReadingResult*>(result);
    found = MrzReadingResult();
    for (size_t first = 0; first < candidates.size(); ++first) {
        size_t count = 0;
        const int type = groupMrz(candidates, first, count);
        if (type == None) continue;
        std::string joined;
        for (size_t i = first; i < first + count; ++i) joined += candidates[i];
        joined = correctMrzCharacters(joined, type);
        const size_t length = candidates[first].size();
        int left = sources[first]->left, top = sources[first]->top, right = sources[first]->right, bottom = sources[first]->bottom;
        float confidence = 0;
        for (size_t i = 0; i < count; ++i) {
            const OcrLine& line = *sources[first + i];
            found.mrz += (i ? "\n" : "") + joined.substr(i * length, length);
            left = std::min(left, line.left), top = std::min(top, line.top);
            right = std::max(right, line.right), bottom = std::max(bottom, line.bottom);
            confidence += line.confidence / count;
        }
        found.mrzType = type;
        auto source = [&](int x, int y) {
            return Point{(int)std::lround(turn.sourceX(x, y)), (int)std::lround(turn.sourceY(x, y))};
        };
        found.bounds = {source(left, top), source(right, top), source(right, bottom), source(left, bottom)};
        found.confidence = confidence;
        break;
    }
    return Ok;
}

// --- Document reader ---

struct DocumentReader {
    int threadCount = 1;
};

LIFETIME_EXPORTS(id3DocumentReader, DocumentReader, DocInvalidHandle)

SETTING_EXPORTS(id3DocumentReader, DocumentReader, ThreadCount, int, threadCount)

static int readField(const Image& image, const Zone& zone, TextField& field) {
    int box[4];
    zonePixels(zone, image.width, image.height, box);
    std::vector<OcrLine> lines;
    float confidence;
    if (!recognise(cropImage(image, box[0], box[1], box[2] - box[0] + 1, box[3] - box[1] + 1), nullptr, 0,
                   tesseract::PSM_SINGLE_BLOCK, lines, confidence))
        return DocBackendError;
    std::string value;
    for (const OcrLine& line : lines)
        for (char c : line.text) value += (c == '\n' || c == '\r') ? ' ' : c;
    value = trim(value);
    field.name = zone.name;
    field.value = value;
    field.bounds = boxRect(box[0], box[1], box[2], box[3]);
    field.confidence = value.empty() ? 0 : confidence;
    return Ok;
}

// Finds the template and checks that the OCR model is loaded.
static int prepareReading(void* handle, void* image, const char* documentName, void* output, DocumentTemplate& document) {
    if (!handle || !output) return DocInvalidHandle;
    if (!image) return ImgInvalidHandle;
    if (!documentName) return DocInvalidParameter;
    if (!findTemplate(documentName, document)) return DocUnloadedTemplate;
    return isModelLoaded(OcrLatin2A, Cpu) ? Ok : DocUnloadedModel;
}

API id3DocumentReader_ReadDocument(void* handle, void* image, const char* documentName, void* readTexts) {
    DocumentTemplate document;
    if (int status = prepareReading(handle, image, documentName, readTexts, document)) return status;
    std::vector<TextField> fields(document.fields.size());
    for (size_t i = 0; i < fields.size(); ++i)
        if (int status = readField(*static_cast<Image*>(image), document.fields[i], fields[i])) return status;
    static_cast<TextFieldList*>(readTexts)->items = std::move(fields);
    return Ok;
}

API id3DocumentReader_ReadField(void* handle, void* image, const char* documentName, const char* fieldName,
                                void* readText) {
    DocumentTemplate document;
    if (int status = prepareReading(handle, image, documentName, readText, document)) return status;
    if (!fieldName) return DocInvalidParameter;
    for (const Zone& zone : document.fields)
        if (zone.name == fieldName) return readField(*static_cast<Image*>(image), zone, *static_cast<TextField*>(readText));
    return DocUnknownAnnotation;
}

API id3DocumentReader_ExtractFace(void* handle, void* image, const char* documentName, void* croppedFace) {
    if (!handle) return DocInvalidHandle;
    if (!image || !croppedFace) return ImgInvalidHandle;
    if (!documentName) return DocInvalidParameter;
    DocumentTemplate document;
    if (!findTemplate(documentName, document)) return DocUnloadedTemplate;
    if (!document.hasFace) return DocUnknownAnnotation;
    const Image& source = *static_cast<Image*>(image);
    int box[4];
    zonePixels(document.face, source.width, source.height, box);
    *static_cast<Image*>(croppedFace) = cropImage(source, box[0], box[1], box[2] - box[0] + 1, box[3] - box[1] + 1);
    return Ok;
}
