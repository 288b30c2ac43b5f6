/*
 * Holds one audio target and its child targets as a tree. Construction requires a non-empty id and
 * type and a non-null child list.
 */
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.Speaker.Pro.Models
{
	public class AudioProTargetModel
	{
		public AudioProTargetModel(string id, string name, bool enabled, string type, List<AudioProTargetModel> children)
		{
			if (string.IsNullOrEmpty(id)) throw new ArgumentNullException("Target id cannot be empty");
			Id = id;
			Name = name;
			Enabled = enabled;
			if (string.IsNullOrEmpty(type)) throw new ArgumentException("Target type cannot be null or empty", nameof(type));
			Type = GetAampTargetType(type);
			Children = children ?? throw new ArgumentNullException(nameof(children));
		}

		public string Id { get; private set; }
		public string Name { get; private set; }
		public bool Enabled { get; private set; }
		public AudioProTargetTypes Type { get; private set; }
		public List<AudioProTargetModel> Children { get; private set; }

		private AudioProTargetTypes GetAampTargetType(string type)
		{
			// Only the first letter is raised before parsing, so "abc" becomes "Abc". The parse is
			// case-sensitive and also accepts numeric strings, and any unknown name throws
			// NotImplementedException.
			var typeAdjusted = char.ToUpper(type[0]) + type.Substring(1);
			if (!Enum.TryParse(typeAdjusted, out AudioProTargetTypes targetType))
				throw new NotImplementedException("Unsupported target type: " + type);
			return targetType;
		}
	}
}
