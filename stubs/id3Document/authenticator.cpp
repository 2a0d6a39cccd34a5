// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: DocumentAuthenticator. A hologram changes its look from frame to frame as the
// document moves under the light, printed ink does not: the stand-in measures that change in the
// hologram zones of the document's template.
#include "engine.h"

#include <deque>

struct Authenticator {
    std::string documentName;
    int temporalWindowSize = 5;
    std::deque<Image> frames;
};

#define AUTHENTICATOR(handle) (*static_cast<Authenticator*>(handle))

LIFETIME_EXPORTS(id3DocumentAuthenticator, Authenticator, DocInvalidHandle)

STRING_GETTER(id3DocumentAuthenticator, Authenticator, DocumentName, documentName)

API id3DocumentAuthenticator_SetDocumentName(void* handle, const char* name) {
    if (!handle) return DocInvalidHandle;
    if (!name) return DocInvalidParameter;
    AUTHENTICATOR(handle).documentName = name;
    AUTHENTICATOR(handle).frames.clear();
    return Ok;
}

VALUE_GETTER(id3DocumentAuthenticator, Authenticator, TemporalWindowSize, int, temporalWindowSize)

API id3DocumentAuthenticator_SetTemporalWindowSize(void* handle, int size) {
    if (!handle) return DocInvalidHandle;
    if (size < 2) return DocInvalidParameter;
    AUTHENTICATOR(handle).temporalWindowSize = size;
    AUTHENTICATOR(handle).frames.clear();
    return Ok;
}

API id3DocumentAuthenticator_AppendFrame(void* handle, void* image) {
    if (!handle) return DocInvalidHandle;
    if (!image) return ImgInvalidHandle;
    Authenticator& authenticator = AUTHENTICATOR(handle);
    const Image& frame = *static_cast<Image*>(image);
    if (frame.width <= 0 || frame.height <= 0) return ImgInvalidParameter;
    if (!authenticator.frames.empty() &&
        (authenticator.frames.front().width != frame.width || authenticator.frames.front().height != frame.height))
        return ImgSizeMismatch;
    authenticator.frames.push_back(frame);
    while ((int)authenticator.frames.size() > authenticator.temporalWindowSize) authenticator.frames.pop_front();
    return Ok;
}

API id3DocumentAuthenticator_IsFull(void* handle, int* result) {
    if (!handle) return DocInvalidHandle;
    if (!result) return DocInvalidParameter;
    *result = (int)AUTHENTICATOR(handle).frames.size() == AUTHENTICATOR(handle).temporalWindowSize;
    return Ok;
}

// Correlation of two zones' grey values; 1 when either is flat.
static double correlation(const std::vector<float>& a, const std::vector<float>& b) {
    double meanA = 0, meanB = 0;
    for (size_t i = 0; i < a.size(); ++i) meanA += a[i], meanB += b[i];
    meanA /= a.size(), meanB /= b.size();
    double covariance = 0, varianceA = 0, varianceB = 0;
    for (size_t i = 0; i < a.size(); ++i) {
        covariance += (a[i] - meanA) * (b[i] - meanB);
        varianceA += (a[i] - meanA) * (a[i] - meanA);
        varianceB += (b[i] - meanB) * (b[i] - meanB);
    }
    if (varianceA == 0 || varianceB == 0) return 1;
    return covariance / std::sqrt(varianceA * varianceB);
}

API id3DocumentAuthenticator_AuthenticateHolograms(void* handle, void* scoreList) {
    if (!handle || !scoreList) return DocInvalidHandle;
    const Authenticator& authenticator = AUTHENTICATOR(handle);
    if ((int)authenticator.frames.size() < authenticator.temporalWindowSize) return DocInsufficientFrameNumber;
    DocumentTemplate document;
    if (!findTemplate(authenticator.documentName.c_str(), document)) return DocUnloadedTemplate;

    const int width = authenticator.frames.front().width, height = authenticator.frames.front().height;
    std::vector<std::vector<float>> greys;
    for (const Image& frame : authenticator.frames) greys.push_back(greyPlane(frame));
    std::vector<HologramAuthenticationResult> results;
    for (const Zone& zone : document.holograms) {
        int box[4];
        zonePixels(zone, width, height, box);
        // Each frame's grey values inside the zone.
        std::vector<std::vector<float>> zones(greys.size());
        for (size_t f = 0; f < greys.size(); ++f)
            for (int y = box[1]; y <= box[3]; ++y)
                for (int x = box[0]; x <= box[2]; ++x) zones[f].push_back(greys[f][(size_t)y * width + x]);
        double variation = 0;
        for (size_t i = 0; i < zones[0].size(); ++i) {
            double mean = 0, variance = 0;
            for (const auto& values : zones) mean += values[i];
            mean /= zones.size();
            for (const auto& values : zones) variance += (values[i] - mean) * (values[i] - mean) / zones.size();
            variation += std::sqrt(variance) / zones[0].size();
        }
        double correlations = 0;
        for (size_t f = 0; f + 1 < zones.size(); ++f) correlations += correlation(zones[f], zones[f + 1]) / (zones.size() - 1);
        HologramAuthenticationResult result;
        result.hologramName = zone.name;
        result.bounds = boxRect(box[0], box[1], box[2], box[3]);
        result.variationScore = (float)(variation / 127.5);
        result.correlationScore = (float)correlations;
        results.push_back(result);
    }
    static_cast<HologramAuthenticationResultList*>(scoreList)->items = std::move(results);
    return Ok;
}
