// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: DocumentImage. Pixels live in the stand-in's own storage (engine.h); image files are
// decoded and encoded by leptonica, everything else is plain loops over the pixels.
#include "engine.h"

#include <leptonica/allheaders.h>

#include <algorithm>
#include <cmath>
#include <fstream>

// --- Pixel formats ---

int bytesPerPixel(int format) {
    switch (format) {
    case FmtGray8: return 1;
    case FmtGray16: return 2;
    case FmtBgr: case FmtRgb: return 3;
    case FmtGrayFloat: case FmtBgra: case FmtRgba: return 4;
    default: return 0;
    }
}

static bool isStorableFormat(int format) { return bytesPerPixel(format) != 0; }

static int channelCount(int format) {
    switch (format) {
    case FmtBgr: case FmtRgb: return 3;
    case FmtBgra: case FmtRgba: return 4;
    default: return 1;
    }
}

// How much one 8-bit level is worth in the format's own unit.
static float levelUnit(int format) {
    return format == FmtGray16 ? 257.0f : format == FmtGrayFloat ? 1.0f / 255.0f : 1.0f;
}

// The value of channel sample `index` (pixel * channels + channel), in the format's own unit.
static float valueAt(const Image& image, size_t index) {
    switch (image.format) {
    case FmtGray16: return reinterpret_cast<const uint16_t*>(image.pixels.data())[index];
    case FmtGrayFloat: return reinterpret_cast<const float*>(image.pixels.data())[index];
    default: return image.pixels[index];
    }
}

static void setValue(Image& image, size_t index, float value) {
    switch (image.format) {
    case FmtGray16:
        reinterpret_cast<uint16_t*>(image.pixels.data())[index] =
            (uint16_t)std::lround(std::clamp(value, 0.0f, 65535.0f));
        break;
    case FmtGrayFloat: reinterpret_cast<float*>(image.pixels.data())[index] = value; break;
    default: image.pixels[index] = (uint8_t)std::lround(std::clamp(value, 0.0f, 255.0f));
    }
}

// A pixel as red, green, blue and alpha on the 0..255 scale.
static void readRgba(const Image& image, size_t pixel, float* rgba) {
    const int channels = channelCount(image.format);
    if (channels == 1) {
        rgba[0] = rgba[1] = rgba[2] = valueAt(image, pixel) / levelUnit(image.format);
        rgba[3] = 255;
        return;
    }
    const uint8_t* p = &image.pixels[pixel * channels];
    const bool bgr = image.format == FmtBgr || image.format == FmtBgra;
    rgba[0] = p[bgr ? 2 : 0];
    rgba[1] = p[1];
    rgba[2] = p[bgr ? 0 : 2];
    rgba[3] = channels == 4 ? p[3] : 255;
}

static void writeRgba(Image& image, size_t pixel, const float* rgba) {
    const int channels = channelCount(image.format);
    if (channels == 1) {
        float grey = 0.299f * rgba[0] + 0.587f * rgba[1] + 0.114f * rgba[2];
        if (image.format == FmtGray8) grey = std::round(grey);
        setValue(image, pixel, grey * levelUnit(image.format));
        return;
    }
    const bool bgr = image.format == FmtBgr || image.format == FmtBgra;
    const float ordered[4] = {rgba[bgr ? 2 : 0], rgba[1], rgba[bgr ? 0 : 2], rgba[3]};
    for (int c = 0; c < channels; ++c) setValue(image, pixel * channels + c, ordered[c]);
}

static Image blankImage(int width, int height, int format) {
    Image image;
    image.width = width;
    image.height = height;
    image.format = format;
    image.pixels.assign((size_t)width * height * bytesPerPixel(format), 0);
    return image;
}

Image convertImage(const Image& source, int format) {
    if (source.format == format) return source;
    Image result = blankImage(source.width, source.height, format);
    float rgba[4];
    for (size_t i = 0, n = (size_t)source.width * source.height; i < n; ++i) {
        readRgba(source, i, rgba);
        writeRgba(result, i, rgba);
    }
    return result;
}

std::vector<float> greyPlane(const Image& image) {
    std::vector<float> grey((size_t)image.width * image.height);
    float rgba[4];
    for (size_t i = 0; i < grey.size(); ++i) {
        readRgba(image, i, rgba);
        grey[i] = 0.299f * rgba[0] + 0.587f * rgba[1] + 0.114f * rgba[2];
    }
    return grey;
}

void sampleBilinear(const Image& image, float x, float y, float* channels) {
    const int count = channelCount(image.format);
    if (x < -0.5f || y < -0.5f || x > image.width - 0.5f || y > image.height - 0.5f) {
        std::fill(channels, channels + count, 0.0f);
        return;
    }
    x = std::clamp(x, 0.0f, (float)image.width - 1);
    y = std::clamp(y, 0.0f, (float)image.height - 1);
    const int x0 = (int)x, y0 = (int)y;
    const int x1 = std::min(x0 + 1, image.width - 1), y1 = std::min(y0 + 1, image.height - 1);
    const float fx = x - x0, fy = y - y0;
    for (int c = 0; c < count; ++c) {
        auto at = [&](int px, int py) { return valueAt(image, ((size_t)py * image.width + px) * count + c); };
        channels[c] = (at(x0, y0) * (1 - fx) + at(x1, y0) * fx) * (1 - fy) +
                      (at(x0, y1) * (1 - fx) + at(x1, y1) * fx) * fy;
    }
}

void storeChannels(Image& image, int x, int y, const float* channels) {
    const int count = channelCount(image.format);
    for (int c = 0; c < count; ++c) setValue(image, ((size_t)y * image.width + x) * count + c, channels[c]);
}

// A box of the image, which may reach outside it; what falls outside takes the fill colour.
static Image extractBox(const Image& image, int left, int top, int width, int height, const float* fillRgba) {
    Image result = blankImage(width, height, image.format);
    const int bpp = bytesPerPixel(image.format);
    for (int y = 0; y < height; ++y)
        for (int x = 0; x < width; ++x) {
            const int sx = left + x, sy = top + y;
            const size_t pixel = (size_t)y * width + x;
            if (sx >= 0 && sy >= 0 && sx < image.width && sy < image.height)
                std::memcpy(&result.pixels[pixel * bpp], &image.pixels[((size_t)sy * image.width + sx) * bpp], bpp);
            else
                writeRgba(result, pixel, fillRgba);
        }
    return result;
}

Image cropImage(const Image& image, int left, int top, int width, int height) {
    const float black[4] = {0, 0, 0, 255};
    return extractBox(image, left, top, width, height, black);
}

// --- Handles and properties ---

#define IMAGE(handle) (*static_cast<Image*>(handle))
#define CHECK_IMAGE(handle) \
    if (!(handle)) return ImgInvalidHandle;

OBJECT_EXPORTS(id3DocumentImage, Image, ImgInvalidHandle)

#define IMAGE_GETTER(NAME, EXPRESSION)                  \
    API NAME(void* handle, int* result) {               \
        CHECK_IMAGE(handle)                             \
        if (!result) return ImgInvalidParameter;        \
        const Image& image = IMAGE(handle);             \
        *result = (EXPRESSION);                         \
        return Ok;                                      \
    }

IMAGE_GETTER(id3DocumentImage_GetWidth, image.width)
IMAGE_GETTER(id3DocumentImage_GetHeight, image.height)
IMAGE_GETTER(id3DocumentImage_GetPixelFormat, image.format)
IMAGE_GETTER(id3DocumentImage_GetStride, image.width * bytesPerPixel(image.format))
IMAGE_GETTER(id3DocumentImage_GetPixelDepth, bytesPerPixel(image.format) * 8)

API id3DocumentImage_GetData(void* handle, unsigned char* data, int* dataSize) {
    CHECK_IMAGE(handle)
    const auto& pixels = IMAGE(handle).pixels;
    return putBytes(pixels.data(), (int)pixels.size(), data, dataSize, ImgInvalidParameter);
}

API id3DocumentImage_GetPixels(void* handle, unsigned char** pixels) {
    CHECK_IMAGE(handle)
    if (!pixels) return ImgInvalidParameter;
    *pixels = IMAGE(handle).pixels.data();
    return Ok;
}

// --- Creating ---

API id3DocumentImage_Set(void* handle, int width, int height, int format, const unsigned char* pixels) {
    CHECK_IMAGE(handle)
    if (!isStorableFormat(format)) return ImgInvalidPixelFormat;
    if (!pixels || width <= 0 || height <= 0) return ImgInvalidParameter;
    Image image = blankImage(width, height, format);
    std::memcpy(image.pixels.data(), pixels, image.pixels.size());
    IMAGE(handle) = std::move(image);
    return Ok;
}

API id3DocumentImage_Reallocate(void* handle, int width, int height, int format) {
    CHECK_IMAGE(handle)
    if (!isStorableFormat(format)) return ImgInvalidPixelFormat;
    if (width < 0 || height < 0) return ImgInvalidParameter;
    IMAGE(handle) = blankImage(width, height, format);
    return Ok;
}

// Leptonica speaks on stderr about every file it cannot read; the status code says it here.
static const int quietLeptonica = setMsgSeverity(L_SEVERITY_NONE);

static int decodeImage(const unsigned char* data, size_t size, int format, Image& result) {
    (void)quietLeptonica;
    if (format != FmtUndefined && !isStorableFormat(format)) return ImgInvalidPixelFormat;
    if (!data || !size) return ImgInvalidParameter;
    PIX* read = pixReadMem(data, size);
    if (!read) return ImgInvalidParameter;
    PIX* pix = pixRemoveColormap(read, REMOVE_CMAP_BASED_ON_SRC);
    pixDestroy(&read);
    if (pix && pixGetDepth(pix) != 32 && pixGetDepth(pix) != 8) {
        PIX* grey = pixConvertTo8(pix, 0);
        pixDestroy(&pix);
        pix = grey;
    }
    if (!pix) return ImgInvalidParameter;
    const bool colour = pixGetDepth(pix) == 32;
    Image image = blankImage(pixGetWidth(pix), pixGetHeight(pix), colour ? FmtRgb : FmtGray8);
    for (int y = 0; y < image.height; ++y) {
        const l_uint32* line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (int x = 0; x < image.width; ++x) {
            uint8_t* p = &image.pixels[((size_t)y * image.width + x) * (colour ? 3 : 1)];
            if (colour) {
                l_int32 r, g, b;
                extractRGBValues(line[x], &r, &g, &b);
                p[0] = r, p[1] = g, p[2] = b;
            } else {
                *p = GET_DATA_BYTE(line, x);
            }
        }
    }
    pixDestroy(&pix);
    result = format == FmtUndefined ? std::move(image) : convertImage(image, format);
    return Ok;
}

API id3DocumentImage_FromBuffer(void* handle, const unsigned char* data, int dataSize, int format) {
    CHECK_IMAGE(handle)
    if (dataSize < 0) return ImgInvalidParameter;
    return decodeImage(data, dataSize, format, IMAGE(handle));
}

API id3DocumentImage_FromFile(void* handle, const char* path, int format) {
    CHECK_IMAGE(handle)
    if (!path) return ImgInvalidParameter;
    std::string data;
    if (!readFile(path, data)) return ImgInvalidParameter;
    return decodeImage(reinterpret_cast<const unsigned char*>(data.data()), data.size(), format, IMAGE(handle));
}

// Full-range BT.601.
static void yuvToRgba(float y, float u, float v, float* rgba) {
    rgba[0] = y + 1.402f * (v - 128);
    rgba[1] = y - 0.344136f * (u - 128) - 0.714136f * (v - 128);
    rgba[2] = y + 1.772f * (u - 128);
    rgba[3] = 255;
    for (int c = 0; c < 3; ++c) rgba[c] = std::clamp(rgba[c], 0.0f, 255.0f);
}

// Fills an image from a Y plane (row stride yStride) and chroma samples reached by `chroma`.
template <class Chroma>
static Image imageFromYuv(const unsigned char* yPlane, int yStride, int width, int height, int format, Chroma chroma) {
    Image result = blankImage(width, height, format);
    float rgba[4];
    for (int y = 0; y < height; ++y)
        for (int x = 0; x < width; ++x) {
            uint8_t u, v;
            chroma(x, y, u, v);
            yuvToRgba(yPlane[(size_t)y * yStride + x], u, v, rgba);
            writeRgba(result, (size_t)y * width + x, rgba);
        }
    return result;
}

API id3DocumentImage_FromRawBuffer(void* handle, const unsigned char* pixels, int pixelsSize, int width, int height,
                                   int stride, int sourceFormat, int destinationFormat) {
    CHECK_IMAGE(handle)
    if (!isStorableFormat(destinationFormat)) return ImgInvalidPixelFormat;
    if (!pixels || width <= 0 || height <= 0) return ImgInvalidParameter;
    const size_t size = pixelsSize, chromaWidth = (width + 1) / 2, chromaHeight = (height + 1) / 2;
    const size_t lumaSize = (size_t)stride * height;
    Image& image = IMAGE(handle);
    switch (sourceFormat) {
    case FmtNv12: {
        if (stride < width || size < lumaSize + (chromaHeight - 1) * stride + chromaWidth * 2) return ImgInvalidParameter;
        const unsigned char* uv = pixels + lumaSize;
        image = imageFromYuv(pixels, stride, width, height, destinationFormat, [&](int x, int y, uint8_t& u, uint8_t& v) {
            const unsigned char* p = uv + (size_t)(y / 2) * stride + (x / 2) * 2;
            u = p[0], v = p[1];
        });
        return Ok;
    }
    case FmtI420:
    case FmtYv12: {
        const size_t chromaStride = (stride + 1) / 2, planeSize = chromaStride * chromaHeight;
        if (stride < width || size < lumaSize + 2 * planeSize) return ImgInvalidParameter;
        const unsigned char* first = pixels + lumaSize;
        const unsigned char* uPlane = sourceFormat == FmtI420 ? first : first + planeSize;
        const unsigned char* vPlane = sourceFormat == FmtI420 ? first + planeSize : first;
        image = imageFromYuv(pixels, stride, width, height, destinationFormat, [&](int x, int y, uint8_t& u, uint8_t& v) {
            const size_t at = (size_t)(y / 2) * chromaStride + x / 2;
            u = uPlane[at], v = vPlane[at];
        });
        return Ok;
    }
    case FmtYuy2: {
        if ((size_t)stride < chromaWidth * 4 || size < (size_t)stride * (height - 1) + chromaWidth * 4)
            return ImgInvalidParameter;
        Image result = blankImage(width, height, destinationFormat);
        float rgba[4];
        for (int y = 0; y < height; ++y)
            for (int x = 0; x < width; ++x) {
                const unsigned char* pair = pixels + (size_t)y * stride + (x / 2) * 4;
                yuvToRgba(pair[(x % 2) * 2], pair[1], pair[3], rgba);
                writeRgba(result, (size_t)y * width + x, rgba);
            }
        image = std::move(result);
        return Ok;
    }
    default: {
        const int bpp = bytesPerPixel(sourceFormat);
        if (!bpp) return ImgInvalidPixelFormat;
        const size_t row = (size_t)width * bpp;
        if ((size_t)stride < row || size < (size_t)stride * (height - 1) + row) return ImgInvalidParameter;
        Image source = blankImage(width, height, sourceFormat);
        for (int y = 0; y < height; ++y) std::memcpy(&source.pixels[y * row], pixels + (size_t)y * stride, row);
        image = convertImage(source, destinationFormat);
        return Ok;
    }
    }
}

API id3DocumentImage_FromYuvPlanes(void* handle, const unsigned char* yPlane, int yPlaneSize,
                                   const unsigned char* uPlane, int uPlaneSize, const unsigned char* vPlane,
                                   int vPlaneSize, int width, int height, int uvPixelStride, int uvRowStride,
                                   int destinationFormat) {
    CHECK_IMAGE(handle)
    if (!isStorableFormat(destinationFormat)) return ImgInvalidPixelFormat;
    if (!yPlane || !uPlane || !vPlane || width <= 0 || height <= 0 || uvPixelStride <= 0 || uvRowStride <= 0)
        return ImgInvalidParameter;
    const long lastChroma = (long)((height + 1) / 2 - 1) * uvRowStride + (long)((width + 1) / 2 - 1) * uvPixelStride;
    if ((long)yPlaneSize < (long)width * height || uPlaneSize <= lastChroma || vPlaneSize <= lastChroma)
        return ImgInvalidParameter;
    IMAGE(handle) = imageFromYuv(yPlane, width, width, height, destinationFormat, [&](int x, int y, uint8_t& u, uint8_t& v) {
        const size_t at = (size_t)(y / 2) * uvRowStride + (size_t)(x / 2) * uvPixelStride;
        u = uPlane[at], v = vPlane[at];
    });
    return Ok;
}

// --- Saving ---

enum ImageFormat { Bmp = 0, Jpeg = 2, Png = 13, Tiff = 18, Jpeg2000 = 30, Webp = 31, Raw = 34 };

PIX* toPix(const Image& image) {
    const bool grey = channelCount(image.format) == 1;
    const Image source = convertImage(image, grey ? FmtGray8 : FmtRgb);
    PIX* pix = pixCreate(image.width, image.height, grey ? 8 : 32);
    for (int y = 0; y < image.height; ++y) {
        l_uint32* line = pixGetData(pix) + (size_t)y * pixGetWpl(pix);
        for (int x = 0; x < image.width; ++x) {
            const uint8_t* p = &source.pixels[((size_t)y * image.width + x) * (grey ? 1 : 3)];
            if (grey) SET_DATA_BYTE(line, x, *p);
            else composeRGBPixel(p[0], p[1], p[2], &line[x]);
        }
    }
    return pix;
}

static int encodeImage(const Image& image, int format, float compressionLevel, std::vector<uint8_t>& result) {
    if (format == Raw) {
        result = image.pixels;
        return Ok;
    }
    if (image.width <= 0 || image.height <= 0) return ImgInvalidParameter;
    const int quality = (int)std::lround(std::clamp(compressionLevel, 0.0f, 100.0f));
    PIX* pix = toPix(image);
    l_uint8* data = nullptr;
    size_t size = 0;
    l_ok failed = 1;
    switch (format) {
    case Bmp: failed = pixWriteMem(&data, &size, pix, IFF_BMP); break;
    case Jpeg: failed = pixWriteMemJpeg(&data, &size, pix, quality, 0); break;
    case Png:
        pixSetZlibCompression(pix, (int)std::lround(std::clamp(compressionLevel, 0.0f, 9.0f)));
        failed = pixWriteMem(&data, &size, pix, IFF_PNG);
        break;
    case Tiff: failed = pixWriteMem(&data, &size, pix, IFF_TIFF_ZIP); break;
    case Jpeg2000: failed = pixWriteMemJp2k(&data, &size, pix, quality, 5, 0, 0); break;
    case Webp: failed = pixWriteMemWebP(&data, &size, pix, quality, 0); break;
    default: break;
    }
    pixDestroy(&pix);
    if (failed || !data) return ImgInvalidParameter;
    result.assign(data, data + size);
    lept_free(data);
    return Ok;
}

API id3DocumentImage_ToBuffer(void* handle, int format, float compressionLevel, unsigned char* data, int* dataSize) {
    CHECK_IMAGE(handle)
    if (!dataSize) return ImgInvalidParameter;
    std::vector<uint8_t> encoded;
    if (int status = encodeImage(IMAGE(handle), format, compressionLevel, encoded)) return status;
    return putBytes(encoded.data(), (int)encoded.size(), data, dataSize, ImgInvalidParameter);
}

API id3DocumentImage_ToBufferObject(void* handle, int format, float compressionLevel, void* buffer) {
    CHECK_IMAGE(handle)
    if (!buffer) return ImgInvalidHandle;
    return encodeImage(IMAGE(handle), format, compressionLevel, static_cast<ImageBuffer*>(buffer)->data);
}

API id3DocumentImage_ToFile(void* handle, const char* path, float compressionLevel) {
    CHECK_IMAGE(handle)
    if (!path) return ImgInvalidParameter;
    std::string extension = path;
    const size_t dot = extension.rfind('.');
    extension = dot == std::string::npos ? "" : extension.substr(dot + 1);
    for (char& c : extension) c = (char)std::tolower((unsigned char)c);
    int format;
    if (extension == "bmp") format = Bmp;
    else if (extension == "jpg" || extension == "jpeg") format = Jpeg;
    else if (extension == "png") format = Png;
    else if (extension == "tif" || extension == "tiff") format = Tiff;
    else if (extension == "jp2") format = Jpeg2000;
    else if (extension == "webp") format = Webp;
    else return ImgInvalidParameter;
    std::vector<uint8_t> encoded;
    if (int status = encodeImage(IMAGE(handle), format, compressionLevel, encoded)) return status;
    std::ofstream file(path, std::ios::binary);
    file.write(reinterpret_cast<const char*>(encoded.data()), encoded.size());
    return file ? Ok : ImgInvalidParameter;
}

API id3DocumentImage_ToRawBuffer(void* handle, int format, void* buffer) {
    CHECK_IMAGE(handle)
    if (!buffer) return ImgInvalidHandle;
    if (!isStorableFormat(format)) return ImgInvalidPixelFormat;
    static_cast<ImageBuffer*>(buffer)->data = convertImage(IMAGE(handle), format).pixels;
    return Ok;
}

// --- Changing an image: each result goes to the destination, which may be the source ---

#define CHECK_PAIR(source, destination)            \
    CHECK_IMAGE(source)                            \
    if (!(destination)) return ImgInvalidHandle;

API id3DocumentImage_Crop(void* handle, int left, int top, int width, int height, void* cropped) {
    CHECK_PAIR(handle, cropped)
    const Image& image = IMAGE(handle);
    if (left < 0 || top < 0 || width <= 0 || height <= 0 || left + width > image.width || top + height > image.height)
        return ImgInvalidParameter;
    IMAGE(cropped) = cropImage(image, left, top, width, height);
    return Ok;
}

static int extractRoi(void* handle, const Rect* bounds, const float* fill, void* roi) {
    CHECK_PAIR(handle, roi)
    if (!bounds) return ImgInvalidParameter;
    int box[4];
    boundingBox(*bounds, box);
    IMAGE(roi) = extractBox(IMAGE(handle), box[0], box[1], box[2] - box[0] + 1, box[3] - box[1] + 1, fill);
    return Ok;
}

API id3DocumentImage_ExtractRoi(void* handle, const Rect* bounds, void* roi) {
    const float black[4] = {0, 0, 0, 255};
    return extractRoi(handle, bounds, black, roi);
}

API id3DocumentImage_ExtractRoiWithColor(void* handle, const Rect* bounds, int red, int green, int blue, void* roi) {
    const float colour[4] = {(float)red, (float)green, (float)blue, 255};
    return extractRoi(handle, bounds, colour, roi);
}

// Builds an image of the given size whose pixel (x, y) is the source's pixel at `from(x, y)`.
template <class Map>
static Image remapPixels(const Image& source, int width, int height, Map from) {
    Image result = blankImage(width, height, source.format);
    const int bpp = bytesPerPixel(source.format);
    for (int y = 0; y < height; ++y)
        for (int x = 0; x < width; ++x) {
            const Point p = from(x, y);
            std::memcpy(&result.pixels[((size_t)y * width + x) * bpp],
                        &source.pixels[((size_t)p.y * source.width + p.x) * bpp], bpp);
        }
    return result;
}

static Image flipImage(const Image& image, bool horizontally, bool vertically) {
    const int w = image.width, h = image.height;
    return remapPixels(image, w, h, [&](int x, int y) {
        return Point{horizontally ? w - 1 - x : x, vertically ? h - 1 - y : y};
    });
}

API id3DocumentImage_Flip(void* handle, int horizontally, int vertically) {
    CHECK_IMAGE(handle)
    IMAGE(handle) = flipImage(IMAGE(handle), horizontally, vertically);
    return Ok;
}

API id3DocumentImage_FlipTo(void* handle, int horizontally, int vertically, void* destination) {
    CHECK_PAIR(handle, destination)
    IMAGE(destination) = flipImage(IMAGE(handle), horizontally, vertically);
    return Ok;
}

API id3DocumentImage_Transpose(void* handle) {
    CHECK_IMAGE(handle)
    Image& image = IMAGE(handle);
    image = remapPixels(image, image.height, image.width, [](int x, int y) { return Point{y, x}; });
    return Ok;
}

API id3DocumentImage_Pad(void* handle, int top, int left, int bottom, int right, int red, int green, int blue) {
    CHECK_IMAGE(handle)
    if (top < 0 || left < 0 || bottom < 0 || right < 0) return ImgInvalidParameter;
    Image& image = IMAGE(handle);
    const float colour[4] = {(float)red, (float)green, (float)blue, 255};
    image = extractBox(image, -left, -top, image.width + left + right, image.height + top + bottom, colour);
    return Ok;
}

static int resizeImage(const Image& image, int width, int height, Image& result) {
    if (width <= 0 || height <= 0 || image.width <= 0 || image.height <= 0) return ImgInvalidParameter;
    Image resized = blankImage(width, height, image.format);
    const float sx = (float)image.width / width, sy = (float)image.height / height;
    float channels[4];
    for (int y = 0; y < height; ++y)
        for (int x = 0; x < width; ++x) {
            sampleBilinear(image, (x + 0.5f) * sx - 0.5f, (y + 0.5f) * sy - 0.5f, channels);
            storeChannels(resized, x, y, channels);
        }
    result = std::move(resized);
    return Ok;
}

API id3DocumentImage_Resize(void* handle, int width, int height) {
    CHECK_IMAGE(handle)
    return resizeImage(IMAGE(handle), width, height, IMAGE(handle));
}

API id3DocumentImage_ResizeTo(void* handle, int width, int height, void* destination) {
    CHECK_PAIR(handle, destination)
    return resizeImage(IMAGE(handle), width, height, IMAGE(destination));
}

static int downscaleImage(const Image& image, int maxSize, Image& result, float* scaleRatio) {
    if (maxSize <= 0 || !scaleRatio) return ImgInvalidParameter;
    const int larger = std::max(image.width, image.height);
    if (larger <= maxSize) {
        result = image;
        *scaleRatio = 1;
        return Ok;
    }
    const float ratio = (float)maxSize / larger;
    *scaleRatio = ratio;
    return resizeImage(image, std::max(1, (int)std::lround(image.width * ratio)),
                       std::max(1, (int)std::lround(image.height * ratio)), result);
}

API id3DocumentImage_Downscale(void* handle, int maxSize, float* scaleRatio) {
    CHECK_IMAGE(handle)
    return downscaleImage(IMAGE(handle), maxSize, IMAGE(handle), scaleRatio);
}

API id3DocumentImage_DownscaleTo(void* handle, void* destination, int maxSize, float* scaleRatio) {
    CHECK_PAIR(handle, destination)
    return downscaleImage(IMAGE(handle), maxSize, IMAGE(destination), scaleRatio);
}

Image turnImage(const Image& image, const Turn& turn) {
    Image result = blankImage(turn.width, turn.height, image.format);
    float channels[4];
    for (int y = 0; y < turn.height; ++y)
        for (int x = 0; x < turn.width; ++x) {
            sampleBilinear(image, (float)turn.sourceX(x, y), (float)turn.sourceY(x, y), channels);
            storeChannels(result, x, y, channels);
        }
    return result;
}

// Clockwise by `angle` degrees on a canvas that holds the whole result.
static Image rotateImage(const Image& image, int angle) {
    const int w = image.width, h = image.height;
    switch (((angle % 360) + 360) % 360) {
    case 0: return image;
    case 90: return remapPixels(image, h, w, [&](int x, int y) { return Point{y, h - 1 - x}; });
    case 180: return remapPixels(image, w, h, [&](int x, int y) { return Point{w - 1 - x, h - 1 - y}; });
    case 270: return remapPixels(image, h, w, [&](int x, int y) { return Point{w - 1 - y, x}; });
    default: break;
    }
    const double radians = angle * M_PI / 180, c = std::cos(radians), s = std::sin(radians);
    const int width = (int)std::lround(std::fabs(w * c) + std::fabs(h * s));
    const int height = (int)std::lround(std::fabs(w * s) + std::fabs(h * c));
    return turnImage(image, Turn(image, angle, width, height));
}

API id3DocumentImage_Rotate(void* handle, int angle) {
    CHECK_IMAGE(handle)
    IMAGE(handle) = rotateImage(IMAGE(handle), angle);
    return Ok;
}

API id3DocumentImage_RotateTo(void* handle, int angle, void* destination) {
    CHECK_PAIR(handle, destination)
    IMAGE(destination) = rotateImage(IMAGE(handle), angle);
    return Ok;
}

API id3DocumentImage_CorrectGamma(void* handle, int contrast, int brightness, float gamma) {
    CHECK_IMAGE(handle)
    if (!(gamma > 0)) return ImgInvalidParameter;
    Image& image = IMAGE(handle);
    const int channels = channelCount(image.format);
    const float unit = levelUnit(image.format);
    for (size_t i = 0, n = (size_t)image.width * image.height * channels; i < n; ++i) {
        if (channels == 4 && i % 4 == 3) continue;  // alpha is no colour
        float v = 255 * std::pow(valueAt(image, i) / unit / 255, 1 / gamma);
        v = (v - 128) * (100 + contrast) / 100 + 128 + 2.55f * brightness;
        setValue(image, i, std::clamp(v, 0.0f, 255.0f) * unit);
    }
    return Ok;
}

API id3DocumentImage_Compare(void* handle, void* other, float* result) {
    CHECK_PAIR(handle, other)
    if (!result) return ImgInvalidParameter;
    const Image &a = IMAGE(handle), &b = IMAGE(other);
    if (a.width != b.width || a.height != b.height) return ImgSizeMismatch;
    if (a.format != b.format) return ImgPixelFormatMismatch;
    const size_t n = (size_t)a.width * a.height * channelCount(a.format);
    double sum = 0;
    for (size_t i = 0; i < n; ++i) sum += std::fabs(valueAt(a, i) - valueAt(b, i));
    *result = n ? (float)(sum / n / (255 * levelUnit(a.format))) : 0.0f;
    return Ok;
}
