// Stand-in for DigitalRubyShared's AnimateTMProRotationScript: the game names it only in a using alias.
using UnityEngine;

namespace DigitalRubyShared {
	public class AnimateTMProRotationScript : MonoBehaviour { }
}
