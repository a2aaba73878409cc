// Stand-in for Vectrosity's manager of lines that follow objects: keeps each line with its transform and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public static class VectorManager
	{
		static readonly List<Transform> s_Transforms = new List<Transform>();
		static readonly List<VectorLine> s_Lines = new List<VectorLine>();
		static readonly List<RefInt> s_Numbers = new List<RefInt>();

		public static void VisibilitySetup(Transform thisTransform, VectorLine line, out RefInt objectNumber)
		{
			objectNumber = new RefInt(s_Lines.Count);
			s_Transforms.Add(thisTransform);
			s_Lines.Add(line);
			s_Numbers.Add(objectNumber);
		}

		/// Line i is drawn with its object's transform.
		public static void DrawArrayLine2(int i)
		{
			if (s_Lines[i] != null)
				s_Lines[i].drawTransform = s_Transforms[i];
		}

		/// The entries after the removed one move down, and their numbers with them.
		public static void VisibilityRemove(int objectNumber)
		{
			if (objectNumber < 0 || objectNumber >= s_Lines.Count)
				return;
			s_Transforms.RemoveAt(objectNumber);
			s_Lines.RemoveAt(objectNumber);
			s_Numbers.RemoveAt(objectNumber);
			for (int n = objectNumber; n < s_Numbers.Count; n++)
				s_Numbers[n].i = n;
		}
	}
}
