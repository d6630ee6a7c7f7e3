/*
 * Scrolls the texture named by textureName on one material of this object's renderer, adding
 * uvAnimationRate times the frame time to an accumulated offset every frame and writing it only
 * while the renderer is enabled.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour {
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;
	
	void LateUpdate() 
	{
		uvOffset += ( uvAnimationRate * Time.deltaTime );

        if (GetComponent<Renderer>().enabled)
        {
            GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
	}
}
