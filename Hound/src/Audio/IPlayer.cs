/*
 * Contract for an audio player that loads from a file name or a byte image, then plays, loops,
 * stops and unloads it.
 */
namespace Hound.Audio
{
interface IPlayer
{
    AudioType Type { get; set; }
    bool Loop { get; set; }
    float Volume { get; set; }
    void Load(string filename);
    void Load(byte[] fileimage);
    void Unload();
    void Play();
    void Play(bool loop);
    void Stop();
    bool IsPlay();
}
}
