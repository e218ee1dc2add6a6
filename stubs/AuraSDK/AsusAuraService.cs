// Stand-in for the RGB-lighting SDK's AsusAuraWrapper.AsusAuraService: the service starts and finds no lighting device on this machine, so setting colours lights nothing.
using System.Collections.Generic;
using UnityEngine;

namespace AsusAuraWrapper
{
	public class AsusAuraService
	{
		// The lights of each device found, one colour per light; no device is found.
		readonly List<Color32[]> m_DeviceLights = new List<Color32[]>();
		bool m_SdkMode;

		public void EnterSDKMode()
		{
			m_SdkMode = true;
		}

		public void ExitSDKMode()
		{
			m_SdkMode = false;
		}

		public void SetAllLightsToColor(byte r, byte g, byte b, byte a)
		{
			if (!m_SdkMode)
			{
				return;
			}
			foreach (Color32[] lights in m_DeviceLights)
			{
				for (int i = 0; i < lights.Length; i++)
				{
					lights[i] = new Color32(r, g, b, a);
				}
			}
		}
	}
}
