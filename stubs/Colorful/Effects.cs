// Stand-in for the Colorful camera image-effects package (Colorful): effect components that are switched on and
// off on a camera; they draw nothing (the renderer is the host's).
using UnityEngine;

namespace Colorful {
	public abstract class BaseEffect : MonoBehaviour { }
	public class AnalogTV : BaseEffect { }
	public class Pixelate : BaseEffect { }
	public class Blend : BaseEffect { }
	public class Convolution3x3 : BaseEffect { }
	public class ComicBook : BaseEffect { }
	public class Wiggle : BaseEffect { }

	public class LookupFilter3D : MonoBehaviour { }
	public class LoFiPalette : LookupFilter3D { }
}
