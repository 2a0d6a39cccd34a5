// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: DocumentDetector. In place of the engine's network, the document is the region whose
// grey differs from the background (the median grey of the zone's border), and its corners are the
// extreme foreground pixels along the diagonals.
#include "engine.h"

#include <algorithm>
#include <cmath>

struct Detector {
    int confidenceThreshold = 50;
    float documentWidthRatio = 0;
    int model = 1001;  // DocumentDetector2A
    int processingUnit = 0;
    int threadCount = 1;
};

// How far a pixel's grey must lie from the background's to belong to the document.
static const float foregroundMargin = 40;

#define DETECTOR(handle) (*static_cast<Detector*>(handle))

LIFETIME_EXPORTS(id3DocumentDetector, Detector, DocInvalidHandle)

SETTING_EXPORTS(id3DocumentDetector, Detector, ConfidenceThreshold, int, confidenceThreshold)
SETTING_EXPORTS(id3DocumentDetector, Detector, DocumentWidthRatio, float, documentWidthRatio)
SETTING_EXPORTS(id3DocumentDetector, Detector, Model, int, model)
SETTING_EXPORTS(id3DocumentDetector, Detector, ProcessingUnit, int, processingUnit)
SETTING_EXPORTS(id3DocumentDetector, Detector, ThreadCount, int, threadCount)

static double cross(Point a, Point b, Point p) {
    return (double)(b.x - a.x) * (p.y - a.y) - (double)(b.y - a.y) * (p.x - a.x);
}

static double distance(Point a, Point b) { return std::hypot(b.x - a.x, b.y - a.y); }

// Fills `found` with the detection in `zone`; "no document" leaves no bounds and confidence 0.
static int detect(const Detector& detector, const Image& image, const Rect& zone, DetectedDocument& found) {
    if (!isModelLoaded(detector.model, detector.processingUnit)) return DocUnloadedModel;
    found.bounds.clear();
    found.confidence = 0;
    found.orientation = {};

    int box[4];
    boundingBox(zone, box);
    int left = box[0], top = box[1], right = box[2], bottom = box[3];
    if (left == 0 && right == 0 && top == 0 && bottom == 0)
        right = image.width - 1, bottom = image.height - 1;
    left = std::max(left, 0), top = std::max(top, 0);
    right = std::min(right, image.width - 1), bottom = std::min(bottom, image.height - 1);
    if (left > right || top > bottom) return Ok;

    const std::vector<float> grey = greyPlane(image);
    auto at = [&](int x, int y) { return grey[(size_t)y * image.width + x]; };
    std::vector<float> border;
    for (int x = left; x <= right; ++x) border.push_back(at(x, top)), border.push_back(at(x, bottom));
    for (int y = top; y <= bottom; ++y) border.push_back(at(left, y)), border.push_back(at(right, y));
    std::nth_element(border.begin(), border.begin() + border.size() / 2, border.end());
    const float background = border[border.size() / 2];
    auto isForeground = [&](int x, int y) { return std::fabs(at(x, y) - background) > foregroundMargin; };

    Point topLeft{}, topRight{}, bottomRight{}, bottomLeft{};
    bool any = false;
    for (int y = top; y <= bottom; ++y)
        for (int x = left; x <= right; ++x) {
            if (!isForeground(x, y)) continue;
            if (!any || x + y < topLeft.x + topLeft.y) topLeft = {x, y};
            if (!any || x - y > topRight.x - topRight.y) topRight = {x, y};
            if (!any || x + y > bottomRight.x + bottomRight.y) bottomRight = {x, y};
            if (!any || x - y < bottomLeft.x - bottomLeft.y) bottomLeft = {x, y};
            any = true;
        }
    if (!any) return Ok;

    const Point quad[4] = {topLeft, topRight, bottomRight, bottomLeft};
    double area = 0;
    for (int i = 0; i < 4; ++i) area += (double)quad[i].x * quad[(i + 1) % 4].y - (double)quad[(i + 1) % 4].x * quad[i].y;
    area = std::fabs(area) / 2;
    if (area < 1) return Ok;
    long inside = 0;
    for (int y = top; y <= bottom; ++y)
        for (int x = left; x <= right; ++x) {
            if (!isForeground(x, y)) continue;
            bool positive = true, negative = true;
            for (int i = 0; i < 4; ++i) {
                const double side = cross(quad[i], quad[(i + 1) % 4], {x, y});
                positive = positive && side >= 0, negative = negative && side <= 0;
            }
            inside += positive || negative;
        }
    const int confidence = std::min(100, (int)std::lround(100.0 * inside / area));
    const double width = std::max(distance(topLeft, topRight), distance(bottomLeft, bottomRight));
    if (width < detector.documentWidthRatio * (right - left + 1) || confidence < detector.confidenceThreshold)
        return Ok;

    found.bounds.assign(quad, quad + 4);
    found.confidence = confidence;
    found.orientation.roll = (float)(std::atan2(topRight.y - topLeft.y, topRight.x - topLeft.x) * 180 / M_PI);
    return Ok;
}

API id3DocumentDetector_DetectDocument(void* handle, void* image, const Rect* zone, void* detected) {
    if (!handle || !detected) return DocInvalidHandle;
    if (!image) return ImgInvalidHandle;
    if (!zone) return DocInvalidParameter;
    DetectedDocument& found = *static_cast<DetectedDocument*>(detected);
    found.info = DocumentInfo();
    return detect(DETECTOR(handle), *static_cast<Image*>(image), *zone, found);
}

API id3DocumentDetector_DetectDocumentByName(void* handle, void* image, const char* name, const Rect* zone,
                                             void* detected) {
    if (!handle || !detected) return DocInvalidHandle;
    if (!image) return ImgInvalidHandle;
    if (!name || !zone) return DocInvalidParameter;
    DocumentTemplate document;
    if (!findTemplate(name, document)) return DocUnloadedTemplate;
    DetectedDocument& found = *static_cast<DetectedDocument*>(detected);
    found.info = document.info;
    return detect(DETECTOR(handle), *static_cast<Image*>(image), *zone, found);
}

// The quadrilateral top-left, top-right, bottom-right, bottom-left made upright.
API id3DocumentDetector_AlignDocument(void* handle, void* source, void* detected, void* aligned) {
    if (!handle || !detected) return DocInvalidHandle;
    if (!source || !aligned) return ImgInvalidHandle;
    const std::vector<Point>& q = static_cast<DetectedDocument*>(detected)->bounds;
    if (q.size() != 4) return DocInvalidParameter;
    const Image& image = *static_cast<Image*>(source);
    const int width = (int)std::lround(std::max(distance(q[0], q[1]), distance(q[3], q[2]))) + 1;
    const int height = (int)std::lround(std::max(distance(q[0], q[3]), distance(q[1], q[2]))) + 1;
    Image result;
    result.width = width, result.height = height, result.format = image.format;
    result.pixels.assign((size_t)width * height * bytesPerPixel(image.format), 0);
    float channels[4];
    for (int v = 0; v < height; ++v)
        for (int u = 0; u < width; ++u) {
            const float s = width > 1 ? (float)u / (width - 1) : 0, t = height > 1 ? (float)v / (height - 1) : 0;
            auto mix = [&](int Point::*axis) {
                return (1 - t) * ((1 - s) * q[0].*axis + s * q[1].*axis) + t * ((1 - s) * q[3].*axis + s * q[2].*axis);
            };
            sampleBilinear(image, mix(&Point::x), mix(&Point::y), channels);
            storeChannels(result, u, v, channels);
        }
    *static_cast<Image*>(aligned) = std::move(result);
    return Ok;
}
