/*
 * Plays a list of sprites on an Image and restarts from the first sprite each time the component
 * is enabled. After an initial delay, each sprite stays for one frame time measured once. A
 * Trigger message goes to callOnCompleteGo after every pass, and with loop set the passes repeat
 * after loopDelay.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (Image))]
public class UISpriteAnimation : MonoBehaviour
{	
	[SerializeField]
	private Image image;

	[SerializeField]
	private	List<Sprite>	sprites		= new List<Sprite>();

	[SerializeField]
	private bool loop;

	[SerializeField]
	private	GameObject		callOnCompleteGo		= null;

	[SerializeField]
	private	float			loopDelay				= 5;

	[SerializeField]
	private	float			delay					= 0.5f;

	private	IEnumerator		animEnumerator		= null;

	void OnEnable()
	{	
		animEnumerator = Animate();	
		StartCoroutine(animEnumerator);
	}

	void OnDisable()
	{	
		if (animEnumerator != null)
			StopCoroutine (animEnumerator);
	}

	private IEnumerator Animate() 
	{
		yield return new WaitForSeconds (delay);
		// Example: if that frame took 0.02 s, ten sprites take about 0.2 s per pass, on every
		// loop.
		var waitDelta = new WaitForSeconds (Time.deltaTime);
		var waitLoop = new WaitForSeconds (loopDelay);

		do 
		{
			for(int i = 0; i < sprites.Count; i++)
			{
				image.sprite = sprites[i];
				yield return waitDelta;
			}
			OnComplete();
			if(loop) yield return waitLoop;
		} while(loop);
	}

	private void OnComplete()
	{
		if (callOnCompleteGo != null) 
			callOnCompleteGo.SendMessage ("Trigger");
	}
}
