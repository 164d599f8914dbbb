using System;
using System.IO;
using System.Xml.Serialization;

namespace Prilerel.IO {
	/// <summary>
	/// Plain XML files read with XmlSerializer.
	/// </summary>
	public static class Serialize {
		/// <summary>
		/// Reads a file into an object of the given type. The path may use '\'; a relative path is taken from
		/// the program's folder, where the Content folder lies.
		/// </summary>
		public static object DeserializeXMLFile(string path, Type type) {
			string file = Path.Combine(AppContext.BaseDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
			using (Stream stream = File.OpenRead(file))
				return new XmlSerializer(type).Deserialize(stream);
		}
	}
}
