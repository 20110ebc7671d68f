/*
 * Adds nothing to SoundHelper; it only gives the subclass its own type.
 */
using UnityEngine;

namespace MivoNor.Audio
{
    public class SoundHelper2D : SoundHelper
    {
    }

}
