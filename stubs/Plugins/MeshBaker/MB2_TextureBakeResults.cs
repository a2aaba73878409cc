// Stand-in for Mesh Baker's texture bake results asset, which the combiner refers to.
using UnityEngine;

namespace DigitalOpus.MB.Core
{
	public class MB2_TextureBakeResults : ScriptableObject
	{
	}
}
