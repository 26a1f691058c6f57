// Part of the stand-in for the Spine runtime: reads the placeholder skeleton data.
//
// Format (a JSON TextAsset given to SkeletonAnimation.skeletonJson):
// {
//   "slots": ["root", "EYELID-1", ...],                       slot names; their order gives the slot indices
//   "skin": { "EYELID-1": ["Face-EyesLid-Left-1", ...] },      default-skin attachment names per slot; the first
//                                                               one is the slot's attachment at setup
//   "animations": {
//     "Idle": { "duration": 2.0,                                seconds
//               "events": [ { "name": "blink", "time": 0.5, "string": "sfx" } ] }
//   }
// }
// Every key is optional except an event's "name".
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Spine
{
	internal static class SkeletonJson
	{
		static readonly Dictionary<string, SkeletonData> cache = new Dictionary<string, SkeletonData>();

		internal static SkeletonData Read(string json)
		{
			if (cache.TryGetValue(json, out SkeletonData cached)) return cached;
			var data = new SkeletonData();
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonElement root = doc.RootElement, x;
				if (root.TryGetProperty("slots", out x))
					foreach (JsonElement s in x.EnumerateArray()) data.slots.Add(new SlotData(data.slots.Count, s.GetString()));
				if (root.TryGetProperty("skin", out x))
					foreach (JsonProperty p in x.EnumerateObject())
					{
						SlotData slot = data.slots.FirstOrDefault(s => s.Name == p.Name);
						if (slot != null) data.defaultSkin.attachments[slot.Index] = p.Value.EnumerateArray().Select(a => new Attachment(a.GetString())).ToList();
					}
				if (root.TryGetProperty("animations", out x))
					foreach (JsonProperty p in x.EnumerateObject())
					{
						var anim = new Animation(p.Name, p.Value.TryGetProperty("duration", out JsonElement d) ? d.GetSingle() : 0f);
						if (p.Value.TryGetProperty("events", out JsonElement evs))
							foreach (JsonElement e in evs.EnumerateArray())
								anim.events.Add(new Event(Num(e, "time"), new EventData(e.GetProperty("name").GetString()))
								{
									String = e.TryGetProperty("string", out JsonElement st) ? st.GetString() : null,
								});
						data.animations.Add(anim);
					}
			}
			return cache[json] = data;
		}

		static float Num(JsonElement e, string name) { return e.TryGetProperty(name, out JsonElement v) ? v.GetSingle() : 0f; }
	}
}
