// MetaToolbox: the library's own native part, called by MetaToolboxUnmanaged through P/Invoke.
// Strings arrive as UTF-16 (CharSet.Unicode); the bools go back as one byte (UnmanagedType.U1).
// This machine has no AutoPlay shell: the three AutoPlay calls only keep the state that the shell
// would query, the AutoPlay message window being held and the suppress flag.
#include <filesystem>
#include <fstream>
#include <system_error>

namespace fs = std::filesystem;

namespace
{
    /// Every file and folder was copied.
    const int CopySucceeded = 0;

    /// The source root does not exist.
    const int SourceRootMissing = 1;

    /// A file or folder could not be copied.
    const int CopyFailed = 2;

    /// Whether the AutoPlay message window is held.
    bool autoPlayMessageWindowHeld = false;

    /// Whether AutoPlay is suppressed.
    bool autoPlaySuppressed = false;
}

/// Copies every file and folder under the source root into the target root, logging each file copied.
extern "C" int CopyDistributionVolume(const char16_t *sourceDistRoot, const char16_t *targetDistRoot, const char16_t *logFilePath)
{
    fs::path source(sourceDistRoot);
    fs::path target(targetDistRoot);
    std::ofstream log(fs::path(logFilePath), std::ios::app);
    std::error_code error;

    if (!fs::is_directory(source, error))
    {
        log << "Status " << SourceRootMissing << ": source root does not exist: " << source.string() << '\n';
        return SourceRootMissing;
    }

    fs::path current = target;
    fs::create_directories(target, error);
    fs::recursive_directory_iterator entry = error ? fs::recursive_directory_iterator() : fs::recursive_directory_iterator(source, error);

    for (; !error && entry != fs::recursive_directory_iterator(); entry.increment(error))
    {
        current = target / entry->path().lexically_relative(source);

        if (entry->is_directory())
        {
            fs::create_directories(current, error);
        }
        else if (fs::copy_file(entry->path(), current, fs::copy_options::overwrite_existing, error))
        {
            log << "Copied " << entry->path().string() << " to " << current.string() << '\n';
        }
    }

    if (error)
    {
        log << "Status " << CopyFailed << ": " << current.string() << ": " << error.message() << '\n';
        return CopyFailed;
    }

    return CopySucceeded;
}

/// Takes the AutoPlay message window, if none is held yet, and sets the suppress flag.
extern "C" bool SuppressAutoPlay()
{
    autoPlayMessageWindowHeld = true;
    autoPlaySuppressed = true;
    return true;
}

/// Clears the suppress flag; false when no AutoPlay message window is held.
extern "C" bool UnsuppressAutoPlay()
{
    autoPlaySuppressed = false;
    return autoPlayMessageWindowHeld;
}

/// Releases the AutoPlay message window; false when none was held.
extern "C" bool ReleaseAutoPlay()
{
    bool wasHeld = autoPlayMessageWindowHeld;
    autoPlayMessageWindowHeld = false;
    return wasHeld;
}
