// Stand-in for the Windows kernel32 call GetPrivateProfileString, which this machine lacks. Built as
// libkernel32.so, the name .NET probes for "kernel32" on Linux. Strings are UTF-16; size is in characters.
#include <algorithm>
#include <codecvt>
#include <fstream>
#include <locale>
#include <string>
#include <strings.h>

namespace
{
    /// Returns the text without the spaces around it.
    std::string Trim(const std::string &text)
    {
        const char *spaces = " \t\r\n";
        size_t first = text.find_first_not_of(spaces);
        return first == std::string::npos ? std::string() : text.substr(first, text.find_last_not_of(spaces) - first + 1);
    }

    /// Finds the value of the key in the section of the INI file; section and key names ignore case.
    bool FindValue(const std::string &filePath, const std::string &section, const std::string &key, std::string &value)
    {
        std::ifstream file(filePath);
        std::string line;
        std::string currentSection;

        while (std::getline(file, line))
        {
            line = Trim(line);
            size_t equals = line.find('=');

            if (!line.empty() && line.front() == '[' && line.back() == ']')
            {
                currentSection = Trim(line.substr(1, line.size() - 2));
            }
            else if (equals != std::string::npos &&
                strcasecmp(currentSection.c_str(), section.c_str()) == 0 &&
                strcasecmp(Trim(line.substr(0, equals)).c_str(), key.c_str()) == 0)
            {
                value = Trim(line.substr(equals + 1));
                return true;
            }
        }

        return false;
    }
}

/// Copies the value, else the default, else an empty string, cut to size - 1 characters; returns the count copied.
extern "C" unsigned int GetPrivateProfileString(
    const char16_t *section,
    const char16_t *key,
    const char16_t *defaultValue,
    char16_t *returnValue,
    unsigned int size,
    const char16_t *filePath)
{
    std::wstring_convert<std::codecvt_utf8_utf16<char16_t>, char16_t> utf16;
    std::u16string result = defaultValue == nullptr ? u"" : defaultValue;
    std::string value;

    if (FindValue(utf16.to_bytes(filePath), utf16.to_bytes(section), utf16.to_bytes(key), value))
    {
        result = utf16.from_bytes(value);
    }

    if (size == 0)
    {
        return 0;
    }

    size_t count = std::min<size_t>(result.size(), size - 1);
    std::copy_n(result.data(), count, returnValue);
    returnValue[count] = u'\0';
    return static_cast<unsigned int>(count);
}
