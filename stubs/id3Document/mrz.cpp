// Stand-in for the native document-recognition engine (id3Document), which cannot be had here.
// This part: the MRZ helper. Machine-readable zones as ICAO 9303 lays them out: check digits with
// weights 7, 3, 1 over '<' = 0, digits and A..Z = 10..35.
#include "engine.h"

enum MrzType { None = 0, Td1, Td2, Td3, DrivingLicense, MrvA, MrvB, Other = 100, FrenchId };

namespace {

// Positions count in the lines written one after another.
struct Field { const char* key; int start, length; char kind; };  // kind: A letters, N digits, X any
struct Span { int start, length; };
struct Check { int position; std::vector<Span> spans; };
struct Layout {
    int lines, length;
    std::vector<Field> fields;
    std::vector<Check> checks;
};

const Layout* layoutOf(int type) {
    // Name fields hold "LAST<<FIRST"; OptionalData may come in two parts.
    static const Layout td1{3, 30,
        {{"DocumentCode", 0, 2, 'A'}, {"IssuingState", 2, 3, 'A'}, {"DocumentNumber", 5, 9, 'X'},
         {"OptionalData", 15, 15, 'X'}, {"DateOfBirth", 30, 6, 'N'}, {"Sex", 37, 1, 'A'},
         {"DateOfExpiry", 38, 6, 'N'}, {"Nationality", 45, 3, 'A'}, {"OptionalData", 48, 11, 'X'},
         {"Name", 60, 30, 'A'}},
        {{14, {{5, 9}}}, {36, {{30, 6}}}, {44, {{38, 6}}}, {59, {{5, 25}, {30, 7}, {38, 7}, {48, 11}}}}};
    static const Layout td2{2, 36,
        {{"DocumentCode", 0, 2, 'A'}, {"IssuingState", 2, 3, 'A'}, {"Name", 5, 31, 'A'},
         {"DocumentNumber", 36, 9, 'X'}, {"Nationality", 46, 3, 'A'}, {"DateOfBirth", 49, 6, 'N'},
         {"Sex", 56, 1, 'A'}, {"DateOfExpiry", 57, 6, 'N'}, {"OptionalData", 64, 7, 'X'}},
        {{45, {{36, 9}}}, {55, {{49, 6}}}, {63, {{57, 6}}}, {71, {{36, 10}, {49, 7}, {57, 14}}}}};
    static const Layout td3{2, 44,
        {{"DocumentCode", 0, 2, 'A'}, {"IssuingState", 2, 3, 'A'}, {"Name", 5, 39, 'A'},
         {"DocumentNumber", 44, 9, 'X'}, {"Nationality", 54, 3, 'A'}, {"DateOfBirth", 57, 6, 'N'},
         {"Sex", 64, 1, 'A'}, {"DateOfExpiry", 65, 6, 'N'}, {"OptionalData", 72, 14, 'X'}},
        {{53, {{44, 9}}}, {63, {{57, 6}}}, {71, {{65, 6}}}, {86, {{72, 14}}}, {87, {{44, 10}, {57, 7}, {65, 22}}}}};
    static const Layout mrvA{2, 44,
        {{"DocumentCode", 0, 2, 'A'}, {"IssuingState", 2, 3, 'A'}, {"Name", 5, 39, 'A'},
         {"DocumentNumber", 44, 9, 'X'}, {"Nationality", 54, 3, 'A'}, {"DateOfBirth", 57, 6, 'N'},
         {"Sex", 64, 1, 'A'}, {"DateOfExpiry", 65, 6, 'N'}, {"OptionalData", 72, 16, 'X'}},
        {{53, {{44, 9}}}, {63, {{57, 6}}}, {71, {{65, 6}}}}};
    static const Layout mrvB{2, 36,
        {{"DocumentCode", 0, 2, 'A'}, {"IssuingState", 2, 3, 'A'}, {"Name", 5, 31, 'A'},
         {"DocumentNumber", 36, 9, 'X'}, {"Nationality", 46, 3, 'A'}, {"DateOfBirth", 49, 6, 'N'},
         {"Sex", 56, 1, 'A'}, {"DateOfExpiry", 57, 6, 'N'}, {"OptionalData", 64, 8, 'X'}},
        {{45, {{36, 9}}}, {55, {{49, 6}}}, {63, {{57, 6}}}}};
    // The French identity card: surname and office code; card number, given names, birth date,
    // sex and a final digit over everything before it.
    static const Layout frenchId{2, 36,
        {{"DocumentCode", 0, 2, 'A'}, {"IssuingState", 2, 3, 'A'}, {"LastName", 5, 25, 'A'},
         {"OptionalData", 30, 6, 'X'}, {"DocumentNumber", 36, 12, 'X'}, {"FirstName", 49, 14, 'A'},
         {"DateOfBirth", 63, 6, 'N'}, {"Sex", 70, 1, 'A'}},
        {{48, {{36, 12}}}, {69, {{63, 6}}}, {71, {{0, 36}, {36, 35}}}}};
    static const Layout drivingLicense{1, 30,
        {{"DocumentCode", 0, 2, 'X'}, {"IssuingState", 2, 3, 'A'}, {"DocumentNumber", 5, 24, 'X'}},
        {{29, {{0, 29}}}}};
    switch (type) {
    case Td1: return &td1;
    case Td2: return &td2;
    case Td3: return &td3;
    case MrvA: return &mrvA;
    case MrvB: return &mrvB;
    case FrenchId: return &frenchId;
    case DrivingLicense: return &drivingLicense;
    default: return nullptr;
    }
}

int characterValue(char c) {
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'A' && c <= 'Z') return c - 'A' + 10;
    return c == '<' ? 0 : -1;
}

bool checkHolds(const std::string& text, const Check& check) {
    static const int weights[3] = {7, 3, 1};
    int sum = 0, n = 0;
    for (const Span& span : check.spans)
        for (int i = span.start; i < span.start + span.length; ++i, ++n) {
            const int value = characterValue(text[i]);
            if (value < 0) return false;
            sum += value * weights[n % 3];
        }
    const char digit = text[check.position];
    return (digit == '<' || (digit >= '0' && digit <= '9')) && sum % 10 == characterValue(digit);
}

// The MRZ lines written one after another, from lines joined by '\n' (a '\r' or a final newline
// accepted) or already written so; false when the length does not fit the layout.
bool joinLines(const char* text, const Layout& layout, std::string& joined) {
    std::string input;
    for (const char* c = text; *c; ++c)
        if (*c != '\r') input += *c;
    if (!input.empty() && input.back() == '\n') input.pop_back();
    joined.clear();
    size_t start = 0, lines = 0;
    while (true) {
        const size_t end = input.find('\n', start);
        const std::string line = input.substr(start, end == std::string::npos ? std::string::npos : end - start);
        if (end != std::string::npos || lines > 0) {
            if ((int)line.size() != layout.length) return false;
        }
        joined += line;
        ++lines;
        if (end == std::string::npos) break;
        start = end + 1;
    }
    return (int)joined.size() == layout.lines * layout.length && (lines == 1 || (int)lines == layout.lines);
}

// '<' fillers become spaces; runs of them fold into one, and the ends are trimmed.
std::string clean(const std::string& value) {
    std::string result;
    for (char c : value) {
        if (c == '<') c = ' ';
        if (c == ' ' && (result.empty() || result.back() == ' ')) continue;
        result += c;
    }
    while (!result.empty() && result.back() == ' ') result.pop_back();
    return result;
}

}  // namespace

std::string correctMrzCharacters(const std::string& joined, int type) {
    std::string text = joined;
    const Layout* layout = layoutOf(type);
    if (!layout || (int)text.size() != layout->lines * layout->length) return text;
    auto replace = [&](int start, int length, char from, char to) {
        for (int i = start; i < start + length; ++i)
            if (text[i] == from) text[i] = to;
    };
    for (const Field& field : layout->fields) {
        if (field.kind == 'N') replace(field.start, field.length, 'O', '0');
        if (field.kind == 'A') replace(field.start, field.length, '0', 'O');
    }
    for (const Check& check : layout->checks) replace(check.position, 1, 'O', '0');
    return text;
}

API id3DocumentMrzHelper_Check(const char* text, int type, int* validity) {
    const Layout* layout = layoutOf(type);
    if (!text || !layout || !validity) return DocInvalidParameter;
    std::string joined;
    bool valid = joinLines(text, *layout, joined);
    for (const Check& check : layout->checks) valid = valid && checkHolds(joined, check);
    *validity = valid;
    return Ok;
}

API id3DocumentMrzHelper_Decode(const char* text, int type, void* fields) {
    const Layout* layout = layoutOf(type);
    std::string joined;
    if (!text || !layout || !joinLines(text, *layout, joined)) return DocInvalidParameter;
    if (!fields) return DocInvalidHandle;
    StringDict& dict = *static_cast<StringDict*>(fields);
    dict.items.clear();
    auto put = [&](const std::string& key, const std::string& value) {
        if (std::string* existing = dict.find(key)) {
            if (!value.empty()) *existing = existing->empty() ? value : *existing + " " + value;
        } else {
            dict.items.emplace_back(key, value);
        }
    };
    for (const Field& field : layout->fields) {
        const std::string value = joined.substr(field.start, field.length);
        if (std::string(field.key) != "Name") {
            put(field.key, clean(value));
            continue;
        }
        const size_t split = value.find("<<");
        put("LastName", clean(value.substr(0, split)));
        put("FirstName", split == std::string::npos ? "" : clean(value.substr(split + 2)));
    }
    return Ok;
}
