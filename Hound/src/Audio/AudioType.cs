/*
 * Audio categories; MP3 and ATRAC share the numeric values of Bgm and Se.
 */
namespace Hound.Audio
{
public enum AudioType
{
    Unknown,
    Bgm,
    Se,
    MP3 = Bgm,
    ATRAC = Se,
}
}
