using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Prilerel.IO {
	/// <summary>
	/// Base of the save objects: each is one file, worldDir\Filename.xm in the storage container (the container
	/// root when no world is given), holding the XmlSerializer output of the subclass, gzip-compressed unless
	/// IgnoreCompression is set. With AdditionalSave the subclass appends its own elements to the root.
	/// </summary>
	public abstract class BaseIO {
		const string Extension = ".xm";

		/// <summary>The file name without folder or extension.</summary>
		protected abstract string Filename { get; }

		/// <summary>Names of the extra root elements handed to Deserialize(XElement) on load.</summary>
		protected virtual string XmlItems { get { return null; } }
		protected virtual string XmlDroppedItems { get { return null; } }

		/// <summary>True to have AddExternalSerialization called on save.</summary>
		protected virtual bool AdditionalSave { get { return false; } }

		protected bool IgnoreCompression { get; set; }

		/// <summary>Runs after every Save, whether or not the write worked.</summary>
		protected Action SaveAction { get; set; }

		protected virtual void AddExternalSerialization(XElement root) { }

		/// <summary>Copies the loaded object's values into this one.</summary>
		protected abstract void Deserialize(object deserialized);

		/// <summary>Reads one of the extra elements named by XmlItems or XmlDroppedItems.</summary>
		protected virtual void Deserialize(XElement element) { }

		/// <summary>Applies the loaded values; called by Load after a successful read.</summary>
		public virtual void Initialize() { }

		string PathIn(string worldDir) {
			return string.IsNullOrEmpty(worldDir) ? Filename + Extension : worldDir + "\\" + Filename + Extension;
		}

		public bool Load() {
			return Load(null);
		}

		/// <summary>
		/// Reads the file, copies its values (Deserialize(object), then the extra elements in file order) and
		/// calls Initialize. False when there is no storage or the file is missing or unreadable.
		/// </summary>
		public bool Load(string worldDir) {
			if (!StorageContainerIO.UseStorageContainer(LoadFile, worldDir))
				return false;
			Initialize();
			return true;
		}

		bool LoadFile(StorageContainerIO sc, object worldDir) {
			if (sc == null)
				return false;
			string path = PathIn(worldDir as string);
			try {
				if (!sc.CheckFileExists(path))
					return false;
				XDocument document;
				using (Stream file = sc.SC.OpenFile(path, FileMode.Open))
				using (Stream data = IgnoreCompression ? file : new GZipStream(file, CompressionMode.Decompress))
					document = XDocument.Load(data);
				using (XmlReader reader = document.Root.CreateReader())
					Deserialize(new XmlSerializer(GetType()).Deserialize(reader));
				foreach (XElement element in document.Root.Elements())
					if ((XmlItems != null && element.Name == XmlItems) || (XmlDroppedItems != null && element.Name == XmlDroppedItems))
						Deserialize(element);
				return true;
			} catch (Exception e) {
				Logger.Log(e);
				return false;
			}
		}

		public bool Save() {
			return Save(null);
		}

		/// <summary>Writes the file, then runs SaveAction. False when there is no storage or the write failed.</summary>
		public bool Save(string worldDir) {
			bool saved = StorageContainerIO.UseStorageContainer(SaveFile, worldDir);
			if (SaveAction != null)
				SaveAction();
			return saved;
		}

		bool SaveFile(StorageContainerIO sc, object worldDir) {
			if (sc == null)
				return false;
			string path = PathIn(worldDir as string);
			try {
				XDocument document = new XDocument();
				using (XmlWriter writer = document.CreateWriter())
					new XmlSerializer(GetType()).Serialize(writer, this);
				if (AdditionalSave)
					AddExternalSerialization(document.Root);
				using (Stream file = sc.SC.CreateFile(path))
				using (Stream data = IgnoreCompression ? file : new GZipStream(file, CompressionMode.Compress))
					document.Save(data);
				sc.AddFile(path);
				return true;
			} catch (Exception e) {
				Logger.Log(e);
				return false;
			}
		}
	}
}
