// Stand-in for WMI (System.Management): Mono ships the assembly, but its queries throw
// NotImplementedException. This answers the classes and properties HardwareConfiguration reads,
// from this machine's /proc, /sys and drives. It is not Microsoft's code.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Management
{
	public class ManagementObject
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		internal ManagementObject() { }

		/// <summary>A property the machine does not report is null, as WMI gives it.</summary>
		public object this[string propertyName]
		{
			get { object value; return properties.TryGetValue(propertyName, out value) ? value : null; }
			internal set { properties[propertyName] = value; }
		}
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private readonly List<ManagementObject> objects;

		internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }

		public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }

		public void Dispose() { objects.Clear(); }
	}

	public class ManagementClass : IDisposable
	{
		private readonly string className;

		public ManagementClass(string className) { this.className = className; }

		/// <summary>Holds nothing to release; the collections it hands out are disposed apart.</summary>
		public void Dispose() { }

		public ManagementObjectCollection GetInstances()
		{
			switch (className)
			{
				case "Win32_Processor": return new ManagementObjectCollection(processors());
				case "Win32_PhysicalMemory": return new ManagementObjectCollection(memory());
				case "Win32_NetworkAdapter": return new ManagementObjectCollection(adapters());
				case "Win32_LogicalDisk": return new ManagementObjectCollection(disks());
				// An unknown class throws ArgumentException here, where WMI throws a
				// ManagementException.
				default: throw new ArgumentException("Invalid class " + className);
			}
		}

		private static List<ManagementObject> processors()
		{
			var result = new List<ManagementObject>();
			ManagementObject cpu = null;
			foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
			{
				int colon = line.IndexOf(':');
				if (colon < 0) continue;
				string key = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
				if (key == "processor")
				{
					cpu = new ManagementObject();
					cpu["ProcessorType"] = (ushort)3;  // central processor
					result.Add(cpu);
				}
				else if (cpu == null) continue;
				else if (key == "model name") cpu["Name"] = value;
				else if (key == "cpu family") cpu["Family"] = ushort.Parse(value, CultureInfo.InvariantCulture);
				else if (key == "cpu MHz") cpu["MaxClockSpeed"] = (uint)double.Parse(value, CultureInfo.InvariantCulture);
			}
			string maxFreq = "/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq";
			if (File.Exists(maxFreq))
				foreach (var p in result) p["MaxClockSpeed"] = uint.Parse(File.ReadAllText(maxFreq).Trim()) / 1000;
			return result;
		}

		private static List<ManagementObject> memory()
		{
			var module = new ManagementObject();
			string total = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
			module["Capacity"] = ulong.Parse(total.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
			// Reports one object holding the whole memory size, where Win32_PhysicalMemory gives
			// one instance per installed module.
			return new List<ManagementObject> { module };
		}

		private static List<ManagementObject> adapters()
		{
			var result = new List<ManagementObject>();
			foreach (string dir in Directory.GetDirectories("/sys/class/net").OrderBy(d => d))
			{
				var adapter = new ManagementObject();
				string address = read(Path.Combine(dir, "address"));
				// Loopback and tunnels have no hardware address, so WMI reports none for them.
				if (address != null && address != "00:00:00:00:00:00" && address.Length == 17)
					adapter["MACAddress"] = address.ToUpperInvariant();
				adapter["Availability"] = (ushort)(read(Path.Combine(dir, "operstate")) == "down" ? 8 : 3);
				result.Add(adapter);
			}
			return result;
		}

		private static List<ManagementObject> disks()
		{
			var result = new List<ManagementObject>();
			foreach (DriveInfo drive in DriveInfo.GetDrives().OrderBy(d => d.Name == "/" ? 0 : 1))
			{
				// Only fixed, ready drives are listed, root first, where Win32_LogicalDisk also
				// lists removable, network and optical disks.
				if (drive.DriveType != DriveType.Fixed || !drive.IsReady) continue;
				var disk = new ManagementObject();
				disk["FreeSpace"] = (ulong)drive.AvailableFreeSpace;
				result.Add(disk);
			}
			return result;
		}

		private static string read(string file)
		{
			try { return File.ReadAllText(file).Trim(); } catch { return null; }
		}
	}
}
