/*
 * An asset holding one hat sprite and one sound per Rating. Both lookups map oneStar, twoStars and
 * threeStars to the matching field, return null for notCompleted, and throw for any other value.
 */
using System;
using UnityEngine;

[CreateAssetMenu]
public sealed class HatTheme : ScriptableObject
{
    public Sprite    hat1;
    public Sprite    hat2;
    public Sprite    hat3;
    public AudioClip hat1sound;
    public AudioClip hat2sound;
    public AudioClip hat3sound;

    public Sprite hatForRating(Rating rating)
    {
        switch (rating)
        {
            case Rating.oneStar:
                return hat1;
            case Rating.twoStars:
                return hat2;
            case Rating.threeStars:
                return hat3;
            case Rating.notCompleted:
                // LevelButton replaces this null with its own hatAvailable sprite.
                return null;
            default:
                // Cast to int so an out-of-range enum value shows its number in the message.
                throw new Exception("Invalid rating: " + (int)rating);
        }
    }

    public AudioClip soundForRating(Rating rating)
    {
        switch (rating)
        {
            case Rating.oneStar:
                return hat1sound;
            case Rating.twoStars:
                return hat2sound;
            case Rating.threeStars:
                return hat3sound;
            case Rating.notCompleted:
                return null;
            default:
                throw new Exception("Invalid rating: " + (int)rating);
        }
    }
}
