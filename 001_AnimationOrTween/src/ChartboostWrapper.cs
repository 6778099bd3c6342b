/*
 * Lazily creates one persistent object that carries the Chartboost component and caches the
 * component in a static field. Init only forces that creation.
 */
using UnityEngine;
using Core;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System.Collections;
using P31RestKit;
using Hashtable = System.Collections.Hashtable;

public class ChartboostWrapper : MonoBehaviour 
{
	private static ChartboostSDK.Chartboost cbmInstance = null;
	public static ChartboostSDK.Chartboost Instance
	{
		get
		{
			if (cbmInstance == null)
			{
				GameObject go = new GameObject("ChartBoostManager");
				
				if (go != null)
				{
					cbmInstance = go.AddComponent<ChartboostSDK.Chartboost>();
				}
				
				// Keeps the object, and with it the cached component, across scene loads.
				DontDestroyOnLoad(go);
			}
			
			return cbmInstance;
		}
	}
	
	public static ChartboostSDK.Chartboost Init()
	{
		return Instance;
	}
}
