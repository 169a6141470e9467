/*
 * Keeps a device collection in a JSON file behind a lazily created shared instance; the list is
 * static, and each added device rewrites the whole file.
 */
using client.Entities;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace client {
	public class DeviceList {
		private static List<Device> deviceList;

		private static DeviceList _Current = null;
		public static Device CurrentDevice = new Device();

		public DeviceList () {
			bool sourceFileExist = File.Exists (SourcePaths.Current.Devices);
			bool jsonFormatValid = true;

			if (sourceFileExist) {
				try {
					deviceList = JsonFileUtil.ReadFromFile<List<Device>> (SourcePaths.Current.Devices);
				} catch (System.Exception) {
					jsonFormatValid = false;
				}
			}

			// A missing or unparsable file is replaced at once by an empty list, so the old
			// content of an invalid file is overwritten.
			if (!sourceFileExist || !jsonFormatValid) {
				deviceList = new List<Device> ();
				JsonFileUtil.SaveToFile (deviceList,SourcePaths.Current.Devices);
			}

		}
		public static DeviceList Current {
			get {
				if (_Current == null) {
					_Current = new DeviceList ();
				}
				return _Current;
			}
		}
		public void AddDevice (Device device) {
			deviceList.Add (device);
			Save ();
		}

		/// <summary>
		/// Returns null when no device has the UID; with duplicates the earliest added wins.
		/// </summary>
		public Device FindByUID (string UID) {
			Device device = deviceList.FirstOrDefault(D => D.UID == UID);
			return device;
		}



		public void Save () {
			JsonFileUtil.SaveToFile (deviceList, SourcePaths.Current.Devices);
		}
	}
}
