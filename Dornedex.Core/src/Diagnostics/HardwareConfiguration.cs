/*
 * Collects a snapshot of processor, memory, network adapter and logical disk details through WMI
 * into a LocalMachineConfiguration value. The constructor runs three steps in a fixed order. init
 * queries the four WMI classes and keeps their instance collections. populateMachineInfo reads
 * those collections into machine. release then disposes them. Any read of the collections must
 * therefore happen between init and release. Each getter swallows per-instance exceptions and
 * falls back to an empty string, or to "0" for the numeric totals, when no instance gives a
 * readable value.
 */
using System;
using System.Management;

namespace Dornedex.Core.Diagnostics
{
	public class HardwareConfiguration
	{
		#region Data Members

		private ManagementObjectCollection procMoc;
		private ManagementObjectCollection memMoc;
		private ManagementObjectCollection netMoc;
		private ManagementObjectCollection diskMoc;
		/// <summary>
		/// Because LocalMachineConfiguration is a struct, LocalMachine returns a copy, so changing
		/// fields on the returned value does not change this stored one.
		/// </summary>
		private LocalMachineConfiguration machine;
		
		#endregion

		#region Construction

		public HardwareConfiguration()
		{
			// init must run first because it creates machine and the collections that the getters
			// enumerate.
			init();

			populateMachineInfo();

			// Disposes the collections, so none of the getters can be used once construction has
			// finished.
			release();
		}

		#endregion

		#region Properties

		public LocalMachineConfiguration LocalMachine
		{
			get
			{
				return machine;
			}
		}

		#endregion

		#region Private Utility Methods

		/// <summary>
		/// Creates the WMI management objects.
		/// </summary>
		private void init()
		{
			machine = new LocalMachineConfiguration();

			using (ManagementClass procClass = new ManagementClass("Win32_Processor")) procMoc = procClass.GetInstances();
			using (ManagementClass memClass = new ManagementClass("Win32_PhysicalMemory")) memMoc = memClass.GetInstances();
			using (ManagementClass netClass = new ManagementClass("Win32_NetworkAdapter")) netMoc = netClass.GetInstances();
			using (ManagementClass diskClass = new ManagementClass("Win32_LogicalDisk")) diskMoc = diskClass.GetInstances();
		}

		/// <summary>
		/// Clean up all he WMI management objects.
		/// </summary>
		private void release()
		{
			diskMoc.Dispose();
			memMoc.Dispose();
			netMoc.Dispose();
			procMoc.Dispose();
		}

		/// <summary>
		/// Populate the machine information with the hardware details.
		/// </summary>
		private void populateMachineInfo()
		{
			// Fills six of the eight struct fields; CpuId and NetAddress are left at their default
			// null here.
			machine.CpuName = getCpuName();
			machine.CpuFamily = getCpuFamily();
			machine.CpuSpeed = getCpuSpeed();
			machine.MacAddress = getMacAddress();
			machine.TotalMemory = getTotalMemory();
			machine.FreeHddSpace = getFreeSpace();
		}

		private string getCpuName()
		{
			string name = String.Empty;
			foreach (ManagementObject mo in procMoc)
			{
				try
				{
					// A missing property makes ToString throw, which the empty catch absorbs so
					// the loop tries the next processor; the first readable Name wins.
					name = mo["Name"].ToString().Trim();
					break;
				}
				catch{}
			}
			return name;
		}

		private string getCpuFamily()
		{
			string family = String.Empty;
			foreach (ManagementObject mo in procMoc)
			{
				try
				{
					family = mo["Family"].ToString().Trim();
					break;
				}
				catch{}
			}
			return family;
		}

		private string getCpuId()
		{
			string cpuId = String.Empty;
			foreach (ManagementObject mo in procMoc)
			{
				try
				{
					// Only a processor whose ProcessorType converts to 3 is taken; a conversion
					// failure skips that instance.
					if (Convert.ToUInt16(mo["ProcessorType"].ToString()) == 3)
					{
						cpuId = mo["UniqueId"].ToString().Trim();
						break;
					}
				}
				catch{}
			}
			return cpuId;
		}

		private string getCpuSpeed()
		{		
			string speed = String.Empty;
			foreach (ManagementObject mo in procMoc)
			{
				try
				{
					speed = mo["MaxClockSpeed"].ToString().Trim();
					break;
				}
				catch{}
			}
			return speed;
		}

		private string getMacAddress()
		{
			string address = String.Empty;
			foreach (ManagementObject mo in netMoc)
			{
				try
				{
					// Takes the first adapter that has a readable MACAddress, whatever its state,
					// because adapters without one throw and are skipped.
					address = mo["MACAddress"].ToString().Trim();
					break;
				}
				catch{}
			}
			return address;
		}

		private string getNetworkAddress()
		{
			string address = String.Empty;
			foreach (ManagementObject mo in netMoc)
			{
				if (Convert.ToUInt16(mo["Availability"].ToString()) == 3)
				{
					try
					{
						address = mo["NetworkAddresses"].ToString().Trim();
						break;
					}
					catch{}
				}
			}
			return address;
		}

		private string getTotalMemory()
		{
			ulong total = 0;
			foreach (ManagementObject mo in memMoc)
			{
				try
				{
					// Sums Capacity over all memory modules, skipping unreadable ones; two modules
					// of 4294967296 bytes give "8589934592".
					total += Convert.ToUInt64(mo["Capacity"].ToString().Trim());
				}
				catch{}
			}
			return total.ToString();
		}

		private string getFreeSpace()
		{			
			ulong freeSpace = 0;
			foreach (ManagementObject mo in diskMoc)
			{
				try
				{
					// Unlike memory, this is not a sum: only the first disk with a readable
					// FreeSpace is reported, and "0" is returned if none has one.
					freeSpace = Convert.ToUInt64(mo["FreeSpace"].ToString().Trim());
					break;
				}
				catch{}
			}
			return freeSpace.ToString();
		}

		#endregion
	}

	#region Machine Info struchture

	public struct LocalMachineConfiguration
	{
		public string CpuName;
		public string CpuFamily;
		public string CpuSpeed;
		public string CpuId;
		public string TotalMemory;
		public string MacAddress;
		public string NetAddress;
		public string FreeHddSpace;
	}

	#endregion
}
