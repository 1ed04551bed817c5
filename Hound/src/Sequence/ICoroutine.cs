/*
 * Contract for a sequence coroutine: a single Wait method returning a boolean.
 */
namespace Hound.Sequence
{
public interface ICoroutine
{
    bool Wait();
}
}
