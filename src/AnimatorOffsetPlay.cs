using UnityEngine;

public class AnimatorOffsetPlay : MonoBehaviour {

	public float offsetTime = 2f;
	
	// Use this for initialization
	public void Start () {
		// An Animation that already plays automatically skips the delay.
		if(GetComponent<Animation>() && GetComponent<Animation>().playAutomatically){
			this.enabled = false;
		}
				 
	}
	
	// Update is called once per frame
	public void Update () {
		offsetTime -= Time.deltaTime;
		if(offsetTime <= 0 ){
			// Disabling first means Play is called only once.
			this.enabled = false;
			if( GetComponent<Animation>() )
				GetComponent<Animation>().Play();
		}
				
	}
}
