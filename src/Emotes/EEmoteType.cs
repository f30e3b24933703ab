/*
 * Emote kinds; EmoteBrowserWindow casts a button's integer into this enum.
 */
namespace Emotes
{
    public enum EEmoteType
    {
        Salute,
        Bird,
        HandsUp,
        Facepalm,
        Surrender,
        Airhump,
        Point
    }
}
