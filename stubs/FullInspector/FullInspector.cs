// Stand-in for FullInspector 2.x: working replacement, behaviours are plain MonoBehaviours, serialization hands on to Newtonsoft.Json, attributes only mark.
using System;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace FullInspector
{
	public abstract class BaseSerializer { }
	public class FullSerializerSerializer : BaseSerializer { }

	public abstract class BaseBehavior<TSerializer> : MonoBehaviour where TSerializer : BaseSerializer
	{
		/// <summary>
		/// Awake is empty in this stub, whereas FullInspector's BaseBehavior restores its
		/// serialized state in Awake.
		/// </summary>
		protected virtual void Awake() { }
	}

	public class BaseBehavior : BaseBehavior<FullSerializerSerializer> { }

	public sealed class InspectorButtonAttribute : Attribute { public InspectorButtonAttribute(string displayName) { } }
	public sealed class InspectorCategoryAttribute : Attribute { public InspectorCategoryAttribute(string category) { } }
	public sealed class InspectorShowIfAttribute : Attribute { public InspectorShowIfAttribute(string conditionalMemberName) { } }
	public sealed class InspectorTextAreaAttribute : Attribute { public InspectorTextAreaAttribute(float height) { } }
	public sealed class NotSerializedAttribute : Attribute { }

	public static class SerializationHelpers
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new Resolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		/// <summary>
		/// TSerializer is ignored, and the output is always Newtonsoft JSON, unlike FullInspector,
		/// which uses the named serializer.
		/// </summary>
		public static string SerializeToContent<T, TSerializer>(T value) where TSerializer : BaseSerializer =>
			JsonConvert.SerializeObject(value, typeof(T), settings);

		public static T DeserializeFromContent<T, TSerializer>(string content) where TSerializer : BaseSerializer =>
			JsonConvert.DeserializeObject<T>(content, settings);

		// Public fields and read/write properties; engine objects (and lists of them) are left out.
		class Resolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
			{
				var p = base.CreateProperty(member, ms);
				if (IsEngineObject(p.PropertyType) || member.IsDefined(typeof(NotSerializedAttribute))
					|| member is PropertyInfo pi && pi.GetSetMethod() == null)
					p.Ignored = true;
				return p;
			}

			static bool IsEngineObject(Type t)
			{
				if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
				if (t == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(t)) return false;
				if (t.IsArray) return IsEngineObject(t.GetElementType());
				foreach (var a in t.GetGenericArguments()) if (IsEngineObject(a)) return true;
				return false;
			}
		}
	}
}
