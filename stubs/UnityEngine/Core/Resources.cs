// Stand-in for Unity's UnityEngine.Resources (engine not available): files under the build output's
// Resources/ folder (text/xml/json/bytes as TextAsset; a ScriptableObject asset as a .asset file holding
// JSON of its serialized fields, "m_Script" naming its class, an Object reference given as a Resources path; a prefab
// as a .prefab file, see PrefabFile);
// anything missing is a blank placeholder named after its path (a GameObject prefab, or `new T()` for art
// such as Sprite).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".asset", ".prefab" };
		internal static void DropCache() { loaded.Clear(); }

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Path.GetFileName(full);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file && textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			bool component = typeof(Component).IsAssignableFrom(type);
			Type kind = type == typeof(Object) || component ? typeof(GameObject) : type;
			string file = FindFile(path);
			bool asset = file != null && Path.GetExtension(file).ToLowerInvariant() == ".asset";
			bool prefab = file != null && Path.GetExtension(file).ToLowerInvariant() == ".prefab";
			if (asset && type == typeof(Object)) kind = ScriptType(file);
			else if (prefab && type == typeof(Object)) kind = typeof(GameObject);
			else if (file != null && (type == typeof(Object) || type == typeof(TextAsset))) kind = typeof(TextAsset);
			string key = kind.FullName + ":" + path;
			if (!loaded.TryGetValue(key, out Object obj) || obj == null)
			{
				obj = Create(path, kind, file);
				if (obj != null) loaded[key] = obj;
			}
			if (component) return obj is GameObject go ? go.GetComponent(type) : null;
			return type.IsInstanceOfType(obj) ? obj : null;
		}

		static Object Create(string path, Type kind, string file)
		{
			string name = path.Split('/').Last();
			if (kind == typeof(TextAsset))
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
			// A path with no file gives a blank placeholder here, and so does art built with new
			// T(); Unity's Resources.Load gives null for a missing path.
			if (kind == typeof(GameObject))
				return file != null && Path.GetExtension(file).ToLowerInvariant() == ".prefab" ? PrefabFile.Load(file, name) : Placeholder.Prefab(name);
			if (typeof(ScriptableObject).IsAssignableFrom(kind))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(kind);
				if (file != null && Path.GetExtension(file).ToLowerInvariant() == ".asset")
					JsonConvert.PopulateObject(File.ReadAllText(file), so, new JsonSerializerSettings { Converters = { new PathConverter() }, ContractResolver = new SerializedFields() });
				so.name = name;
				return so;
			}
			if (kind.IsAbstract) return null;
			var o = (Object)Activator.CreateInstance(kind, true);
			o.name = name;
			return o;
		}

		/// <summary>The ScriptableObject class that a .asset file's "m_Script" names.</summary>
		static Type ScriptType(string file)
		{
			string script = (string)JObject.Parse(File.ReadAllText(file))["m_Script"];
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).First(t => t != null);
		}

		/// <summary>The fields Unity serializes: the public ones and the [SerializeField] non-public ones.</summary>
		sealed class SerializedFields : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = base.GetSerializableMembers(objectType);
				for (Type t = objectType; t != null; t = t.BaseType)
					members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.IsDefined(typeof(SerializeField), true)));
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member.IsDefined(typeof(SerializeField), true)) property.Writable = true;
				return property;
			}
		}

		/// <summary>An Object reference in a .asset file: the Resources path it loads from.</summary>
		sealed class PathConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override bool CanWrite { get { return false; } }
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return reader.TokenType == JsonToken.Null ? null : Load((string)reader.Value, objectType);
			}
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir)
				.Where(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
				.OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f)))
				.ToArray();
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// This loads at once and finishes before returning, unlike Unity, where the request is
			// still running until a later frame.
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Finish();
			return request;
		}

		/// <summary>
		/// This body is empty and the cached object stays in the cache; Unity's UnloadAsset frees
		/// the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
