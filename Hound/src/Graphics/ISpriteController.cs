/*
 * Contract for resettable logic that updates a sprite node from the game time and a sprite
 * command.
 */
namespace Hound.Graphics
{
public interface ISpriteController
{
    void Reset();
    void Update(SpriteNode pTarget, GameTime gametimer, SpriteCommand command);
}
}
