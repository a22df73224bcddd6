/*
 * Keeps per-user state: a flag and two maps of counters keyed by image file name. The state is
 * stored as one JSON object in user.save under the app's persistent data path. Load reads the file
 * and builds an instance through the dictionary constructor, or returns null when there is no
 * file. Save writes the current state back. The properties return the live dictionaries, so
 * changes made to them are what the next Save writes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Syvelix.ObviZo {
	/// <summary>
	/// A class that holds information about the user, such as how many time an image was downloaded/copied/shared/used.
	/// </summary>
	public class UserData {
		private const string HasInstalledOnKiwiKey = "hasInstalledOnKiwi";
		
		private const string StickerCountersKey = "stickerCounters";
		
		private const string GogoCountersKey = "gogoCounters";
		
		private bool hasInstalledOnKiwi;
		
		private Dictionary<string, int> stickerCounters;
		
		private Dictionary<string, int> gogoCounters;
		
		public UserData() {
			hasInstalledOnKiwi = false;
			stickerCounters = new Dictionary<string, int>();
			gogoCounters = new Dictionary<string, int>();
		}
		
		/// <summary>
		/// Any failure falls into the catch and leaves all three fields at their defaults, so one
		/// bad entry discards the whole file. Failures include a missing key, a wrong type, or a
		/// null dictionary from a file that did not parse.
		/// </summary>
		public UserData(Dictionary<string,object> userData) {
			try {
				hasInstalledOnKiwi = (bool)userData[HasInstalledOnKiwiKey];
				
				stickerCounters = ConvertToCounterDictionary((Dictionary<string,object>)userData[StickerCountersKey]);
				
				gogoCounters = ConvertToCounterDictionary((Dictionary<string,object>)userData[GogoCountersKey]);
			}
			catch (Exception e) {
				Logger.Error("UserData", "Exception loading from file:" + e.Message);
				hasInstalledOnKiwi = false;
				stickerCounters = new Dictionary<string, int>();
				gogoCounters = new Dictionary<string, int>();
			}
		}
		
		public bool HasInstalledOnKiwi {
			get {
				return hasInstalledOnKiwi;
			}
		}
		
		public Dictionary<string, int> StickerCounters {
			get {
				return stickerCounters;
			}
		}
		
		public Dictionary<string, int> GogoCounters {
			get {
				return gogoCounters;
			}
		}
		
		private Dictionary<string, int> ConvertToCounterDictionary(Dictionary<string,object> dic) {
			Dictionary<string, int> counterDic = new Dictionary<string, int>(dic.Count);
			foreach(KeyValuePair<string, object> entry in dic) {
				// Convert.ToInt32 accepts whichever boxed numeric type the JSON parser produced. A
				// value outside the int range throws, and the constructor's catch turns that into
				// empty counters.
				counterDic[entry.Key] = Convert.ToInt32(entry.Value);
			}
			
			return counterDic;
		}
		
		/// <summary>
		/// Loads UserData instance from local file
		/// </summary>
		/// <returns>The user data.</returns>
		public static UserData Load() {
			if (File.Exists(UserDataSavePath)) {
				return new UserData(Deserialize(UserDataSavePath));
			}
			else {
				return null;
			}
		}
		
		private static Dictionary<string,object> Deserialize(string filePath) {
			Dictionary<string,object> dic;
			using (StreamReader reader = new StreamReader(filePath)) {
				string json = reader.ReadToEnd();
				
				// The as cast yields null when the JSON is not an object, and the constructor then
				// falls back to defaults.
				dic = Json.Deserialize(json) as Dictionary<string,object>;
			}
			
			return dic;
		}
		
		public void Save() {
			Dictionary<string,object> data = new Dictionary<string,object>();
			data[HasInstalledOnKiwiKey] = hasInstalledOnKiwi;
			data[StickerCountersKey]    = stickerCounters;
			data[GogoCountersKey]       = gogoCounters;
			Serialize(data);	
			
			Logger.Log("UserData", "Saving user data at:" + UserDataSavePath);
		}
		
		private void Serialize(Dictionary<string,object> dic) {
			// Opening a StreamWriter on an existing path replaces its contents, so each save
			// rewrites the whole file.
			using (StreamWriter writer = new StreamWriter(UserDataSavePath)) {
				writer.Write(Json.Serialize(dic));
			}
		}
		
		/// <summary>
		/// Gets a the path where the save file will be stored.
		/// </summary>
		/// <value>The user data save path.</value>
		public static string UserDataSavePath {
			get {
				return Application.persistentDataPath + "/user.save";
			}
		}
		
		/// <summary>
		/// Gets the counter for an image, defined as how many times the image was downloaded/copied/shared/used
		/// </summary>
		/// <returns>The counter for image.</returns>
		/// <param name="imageFileName">Image file name.</param>
		public int GetCounterForImage(string imageFileName) {
			// Stickers are checked first, so a name in both maps returns the sticker count. A name
			// in neither map returns 0.
			if (stickerCounters.ContainsKey(imageFileName)) {
				return stickerCounters[imageFileName];
			}
			else if (gogoCounters.ContainsKey(imageFileName)) {
				return gogoCounters[imageFileName];
			}
			
			return 0;
		}
	}
}
