/*
 * Stores player progress and preferences through ES2, as one tagged entry per key in one of two
 * files: ordinary keys go in the main file, and keys marked persistent go in a separate file.
 * Values reads or writes the whole PlayerValues set on every access. Reading a missing key first
 * writes its default, so the first load fills both files.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;

namespace Brinonor.OilHunt2.Save
{
	/// <summary>
	/// Save adapter for the easy save asset
	/// </summary>
	public class EasySaveAdapter : ISaveAdapter
	{
		private const string fileName = "com.brinonor.oilhunt2.sav";
		public const string persistentFile = "com.brinonor.oilhunt2.persistent.sav";

		#region Attributes

		public bool IsReady
		{
			get { return ES2.initialised; }
		}

		/// <summary>
		/// Not cached: every get reads all eleven keys from storage and every set writes all of
		/// them.
		/// </summary>
		public PlayerValues Values
		{
			get { return Load(); }
			set { Save(value); }
		}

		#endregion

		public void Initialize(Action onReady)
		{
			ES2.Init();
			if (onReady != null)
				onReady();
		}

		/// <summary>
		/// When subscribed, runs InitAdapter as an observable; ES2.Init runs inside it and the
		/// coroutine ends at once.
		/// </summary>
		public UniRx.IObservable<Unit> Initialize()
		{
			return Observable.FromCoroutine(InitAdapter);
		}

		public void SetValue<T>(string key, T dataValue, bool persistent = false)
		{
			SaveValue<T>(key, dataValue, persistent);
		}

		public T GetValue<T>(string key, T defaultValue, bool persistent = false)
		{
			return LoadValue<T>(key, defaultValue, persistent);
		}

		#region Coroutines

		private IEnumerator InitAdapter(CancellationToken cancel)
		{
			ES2.Init();
			yield break;
		}

		#endregion

		/// <summary>
		/// Deletes only the main file, so keys saved as persistent, such as the settings and
		/// continueTokens, survive a reset.
		/// </summary>
		public void Reset()
		{
			ES2.Delete(fileName);
		}

		#region Load/Save

		/// <summary>
		/// Any missing key is written here with its default; the default for oilFloodCount comes
		/// from GameSettings party.oilFloodSequence[0].
		/// </summary>
		private PlayerValues Load()
		{
			return new PlayerValues()
			{
				firstBoot = LoadValue<bool>("firstBoot", true, true),
				levels = LoadValue<int>("levels", 0),
				quests = LoadValue<int>("quests", 0),
				oilFloodCount = LoadValue<int>("oilFloodCount", GameSettings.Instance.party.oilFloodSequence[0]),
				oilFloodIndex = LoadValue<int>("oilFloodIndex", 0),
				continueTokens = LoadValue<int>("continueTokens", 25252525, true),
				buttonSide = LoadValue<string>("BtnSide", ButtonSide.NoSide.ToString(), true),
				sounds = LoadValue<bool>("sounds", true, true),
				notifications = LoadValue<bool>("notifications", true, true),
				forceTouch = LoadValue<bool>("forceTouch", false, true),
				hasFirstLoss = LoadValue<bool>("hasFirstLoss", false),
			};
		}

		private void Save(PlayerValues values)
		{
			SaveValue<bool>("firstBoot", values.firstBoot, true);
			SaveValue<int>("levels", values.levels);
			SaveValue<int>("quests", values.quests);
			SaveValue<int>("oilFloodCount", values.oilFloodCount);
			SaveValue<int>("oilFloodIndex", values.oilFloodIndex);
			SaveValue<int>("continueTokens", values.continueTokens, true);
			SaveValue<string>("BtnSide", values.buttonSide, true);
			SaveValue<bool>("sounds", values.sounds, true);
			SaveValue<bool>("notifications", values.notifications, true);
			SaveValue<bool>("forceTouch", values.forceTouch, true);
			SaveValue<bool>("hasFirstLoss", values.hasFirstLoss);
		}

		#endregion

		private void SaveValue<T>(string key, T value, bool persistent = false)
		{
			ES2.Save(value, GetPath(key, persistent));
		}

		private T LoadValue<T>(string key, T defaultValue, bool persistent = false)
		{
			var path = GetPath(key, persistent);
			if (!ES2.Exists(path))
				SaveValue<T>(key, defaultValue, persistent);

			return ES2.Load<T>(path);
		}

		/// <summary>
		/// Builds ES2's file?tag=key path; for example, key levels maps to the main file with tag
		/// levels.
		/// </summary>
		private string GetPath(string key, bool persistent = false)
		{
			return string.Format("{0}?tag={1}",
				persistent ? persistentFile : fileName, key);
		}
	}
}
