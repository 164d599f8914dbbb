using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Codex
{
	/// <summary>
		/// A class to contain map data.
		/// </summary>
		
	public class MapData
	 {	

		public string Name {get; set;}
		public Vector3[][] SpawnGroups {get; set;}
		public Int32 Seed {get; set;}
		
		}
}
