/*
 * Imports a COM interface by its interface ID for adding music entries to the library and flushing
 * them. It uses IUnknown-style dispatch.
 */
using System;
using System.Runtime.InteropServices;


namespace MPAtool2
{
    /// <summary>
    /// With InterfaceIsIUnknown, calls bind by vtable slot, so the methods must keep this exact
    /// declaration order.
    /// </summary>
    [
    ComImport,
    Guid("0522EF71-C1A0-47b5-884F-F9AD31CD4E6E"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IZuneLibInterface
    {
        int GetZuneSyncStatus();

        void AddMusicToZuneLibrary(string pathToMp3File, int trackNumber, string trackTitle, int trackDurationMSec,
        string trackArtistName, string trackGenreTitle, string albumTitle, string albumArtistName,
        string albumReleaseDateIso8601, string pathToAlbumCoverArtImage, string pathToTrackArtistBackgroundImage,
        string pathToAlbumArtistBackgroundImage);

        int FlushMusicToZuneLibrary();
    }
}
