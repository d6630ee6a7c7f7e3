/*
 * Makes this object's Button interactable at start only when the persistent save-data manager
 * exists and reports a save point, and passes the continue click on to that manager.
 */
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class ContinueSavePoint : MonoBehaviour 
{
	public void Start()
	{
		if (SingleDontDestroy<Calretro.Game.SaveDatas.SaveDatasManager>.instance != null && SingleDontDestroy<Calretro.Game.SaveDatas.SaveDatasManager>.instance.isSavePoint) 
		{
			gameObject.GetComponent<Button>().interactable = true;		
		}
	}

	public void OnContinue()
	{
		if(SingleDontDestroy<Calretro.Game.SaveDatas.SaveDatasManager>.instance != null)
			SingleDontDestroy<Calretro.Game.SaveDatas.SaveDatasManager>.instance.OnLoadContinue();
	}
}
