/*
 * Extension helpers: first-match lookup, sprite alpha changes and a fade coroutine,
 * thousands-separated number text and its reverse, a caret-separated table parser with conversion
 * of rows to JSON-style object strings, particle on/off switches, and coroutines that move an
 * object along a rise-and-fall arc.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Convert = System.Convert;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using Space = UnityEngine.Space;
using Ray = UnityEngine.Ray;
using Screen = UnityEngine.Screen;
using Vector3 = UnityEngine.Vector3;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;
using Collision = UnityEngine.Collision;
using Collider = UnityEngine.Collider;
using Mathf = UnityEngine.Mathf;
using Color = UnityEngine.Color;
using System.Collections;
using ObriTro;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
namespace UnityExtensions
{
	public static class GeneralExtensions
	{

		/// <summary>
		/// Stops at the first match. With an empty source or no match, first is default and the
		/// result is false.
		/// </summary>
		public static bool TryGetFirst<TSource>(this System.Collections.Generic.IEnumerable<TSource> source, Func<TSource, bool> predicate, out TSource first)
		{
			foreach (var item in source)
			{
				if (predicate(item))
				{
					first = item;
					return true;
				}
			}

			first = default(TSource);
			return false;
		}

		public static void setAlpha(this SpriteRenderer sprite, float alpha)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
		}

		/// <summary>
		/// Adds the offset to the current alpha without clamping.
		/// </summary>
		public static void updateAlpha(this SpriteRenderer sprite, float offset)
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a + offset);
		}

		/// <summary>
		/// Moves alpha at a constant rate of (endAlpha - startAlpha) / duration per second; for
		/// example 0 to 1 over 0.5 s is 2 per second. The final setAlpha snaps to endAlpha to
		/// remove overshoot from the last frame. A duration of 0 skips the loop and sets endAlpha
		/// at once.
		/// </summary>
		public static IEnumerator fadeFlow(this SpriteRenderer sprite, float startAlpha, float endAlpha, float duration)
		{
			sprite.setAlpha(startAlpha);
			var speed = (endAlpha - startAlpha) / duration;
			var time = 0f;
			while (time < duration)
			{
				var deltaTime = Time.deltaTime;
				sprite.updateAlpha(speed * deltaTime);
				time += deltaTime;
				yield return null;
			}
			sprite.setAlpha(endAlpha);
			yield return null;
		}

		/// <summary>
		/// Rounds the value to a long and formats it as en-US currency with no decimals, then
		/// strips the leading symbol: 1234567 becomes "$1,234,567", which becomes "1,234,567".
		/// Negative values give "Invalid".
		/// </summary>
		public static string Format(this object number)
		{
			long n = Convert.ToInt64(number);
			if (n < 0)
			{ return "Invalid"; }
			
			CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
			
			return string.Format(culture.NumberFormat, "{0:C0}", n).Remove(0,1);			
		}

		public static int UnFormat(this object number)
		{
			string formatNum = Convert.ToString(number);
			formatNum = formatNum.Replace(",",string.Empty);
			// Reverses Format: "1,234,567" gives 1234567. Text outside int range or with other
			// characters throws.
			return Int32.Parse(formatNum);
		}

		/// <summary>
		/// Rows split on '\n', columns on '^'. The first row sets the expected column count;
		/// mismatched rows are still added but logged. Empty lines are skipped but still counted in
		/// lineNumber.
		/// </summary>
		public static List<List<string>> Parse(this string csvContent)
		{
			List<List<string>> rows = new List<List<string>>();
			// Splits on the '\n' char only, so any '\r' stays in the last cell; GetJsonFromTable
			// strips it later.
			string[] lines = csvContent.Split("\n"[0]);
			int lineNumber = 1;
			int columnCount = lines[0].Split("^"[0]).Length;
			foreach (string line in lines)
			{
				if (line != string.Empty)
				{
					string[] cells = line.Split("^"[0]);
					List<string> row = cells.ToList<string>();
					rows.Add(row);
					if (cells.Length != columnCount)
					{
						Debug.LogError("Something wrong with MTF at line: " + lineNumber + " columnCount: " + cells.Length + "/" + columnCount);
					}
				}
				lineNumber++;
			}
			return rows;
		}

		/// <summary>
		/// Row 0 supplies the keys, and each later row becomes one object string, skipping columns
		/// before startColume. Each pair is inserted just after the brace, so the output runs in
		/// reverse column order: header a^b with row 1^2 gives {"b":2,"a":1}. Values go in
		/// unquoted, so text values must already carry quotes. Rows must not have more cells than
		/// the header, and a row with no cells from startColume on gives "{}".
		/// </summary>
		public static List<string> GetJsonFromTable(this List<List<string>> table, int startColume)
		{
			List<string> jsonRows = new List<string>();
			for (int i = 1; i < table.Count; i++)
			{
				string json = "{}";
				for (int j = startColume; j < table[i].Count; j++)
				{
					string key = table[0][j].Replace("\r", string.Empty);
					string value = table[i][j].Replace("\r", string.Empty);
					string pair = "\"" + key + "\":" + value;
					if (json.Equals("{}"))
					{
						json = json.Insert(1, pair);
					}
					else
					{
						json = json.Insert(1, pair + ",");
					}
				}
				jsonRows.Add(json);
			}
			return jsonRows;
		}

		/// <summary>
		/// Does nothing for a null or inactive object. For each ParticleSystem found by
		/// GetComponentsInChildren, enabling shows the renderer, clears old particles and replays.
		/// Disabling stops emission; with offImmediately it also hides the renderer, so live
		/// particles vanish rather than finishing their lives.
		/// </summary>
		public static void SetParticleEnable(this GameObject particleObject, bool setEnable, bool offImmediately = true)
		{
			if ((particleObject == null) || (!particleObject.activeSelf))
			{
				return;
			}
			ParticleSystem[] componentsInChildren = particleObject.GetComponentsInChildren<ParticleSystem>();
			if ((componentsInChildren == null) || (componentsInChildren.Length == 0))
			{
				return;
			}
			foreach (ParticleSystem particleSystem in componentsInChildren)
			{
				particleSystem.enableEmission = setEnable;
				if ((setEnable || offImmediately))
				{
					particleSystem.GetComponent<Renderer>().enabled = setEnable;
					if (setEnable)
					{
						particleSystem.Clear();
						particleSystem.Play();
					}
				}
			}
		}

		public static void SetParticleEmitterEnable(this GameObject particleObject, bool setEnable, bool offImmediately = true)
		{
			if ((particleObject == null) || (!particleObject.activeSelf))
			{
				return;
			}
			// Unlike SetParticleEnable, only emitters on this object itself are affected, not
			// those on children.
			ParticleEmitter[] components = particleObject.GetComponents<ParticleEmitter>();
			if ((components == null) || (components.Length == 0))
			{
				return;
			}
			foreach (ParticleEmitter particleEmitter in components)
			{
				particleEmitter.emit = setEnable;
				if ((setEnable || offImmediately))
				{
					particleEmitter.GetComponent<Renderer>().enabled = setEnable;
					if (setEnable)
					{
						particleEmitter.ClearParticles();
					}
				}
			}
		}

		public static IEnumerator SingleDrop2D(this GameObject obj, float absAcceleration, float peakY, float speedX, float speedZ, float groundY)
		{
			Vector3 position = obj.transform.position;
			float startPosY = position.y;
			if (startPosY >= peakY)
			{
				D.Error("[ERROR]GeneralExtensions->SingleDrop2D: peakY " + peakY + " must better than start pos Y" + startPosY);
			}
			// The launch speed sqrt(2·a·(peakY - startY)) makes the rise top out exactly at peakY:
			// a = 10, start 0, peak 5 gives speed 10. Each frame moves by v·dt - a·dt²/2 in world
			// space while x and z drift at a constant rate. The last step is clamped so the object
			// lands on groundY. The body runs at least once, so an object starting at or below
			// groundY snaps to it.
			float speedY = Mathf.Sqrt(2f * absAcceleration * (peakY - startPosY));
			float deltaDistY = peakY;
			do
			{
				float deltaTime = Time.deltaTime;
				deltaDistY = speedY * deltaTime - absAcceleration * deltaTime * deltaTime / 2f;
				Vector3 currentPosition = obj.transform.position;
				if (currentPosition.y + deltaDistY <= groundY)
				{
					deltaDistY = groundY - obj.transform.position.y;
				}
				obj.transform.Translate(speedX * deltaTime, deltaDistY, speedZ * deltaTime, Space.World);
				speedY -= absAcceleration * deltaTime;
				yield return null;
				position = obj.transform.position;
			}
			while ((position.y > groundY));
			yield break;
		}

		public static IEnumerator SingleDrop2DLocal(this GameObject obj, float absAcceleration, float peakY, float speedX, float speedZ, float groundY)
		{
			Vector3 localPosition = obj.transform.localPosition;
			float startPosY = localPosition.y;
			// Same arc in local space, but without the peak check, and it resumes after each fixed
			// update instead of each frame.
			float speedY = Mathf.Sqrt(2f * absAcceleration * (peakY - startPosY));
			float deltaDistY = peakY;
			do
			{
				float deltaTime = Time.deltaTime;
				deltaDistY = speedY * deltaTime - absAcceleration * deltaTime * deltaTime / 2f;
				Vector3 currentLocalPosition = obj.transform.localPosition;
				if (currentLocalPosition.y + deltaDistY <= groundY)
				{
					deltaDistY = groundY - obj.transform.localPosition.y;
				}
				obj.transform.localPosition += new Vector3(speedX * deltaTime, deltaDistY, speedZ * deltaTime);
				speedY -= absAcceleration * deltaTime;
				yield return new WaitForFixedUpdate();
				localPosition = obj.transform.localPosition;
			}
			while ((localPosition.y > groundY));
			yield break;
		}
	}
}
