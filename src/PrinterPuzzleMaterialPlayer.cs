/*
 * Moves and squashes a game object using real time, so the animation keeps running even when the
 * time scale is paused. Motion tweens the position with iTween while a coroutine pulses the scale,
 * and Complete shrinks the object away after a short wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrinterPuzzleMaterialPlayer : MonoBehaviour {
	private float duration	= 0.3f;

	void Start() {
		
		this.transform.localScale	= Vector3.one * 1.0f;
	}

	public void Motion( Vector3 target ) {
		iTween.MoveTo( this.gameObject, iTween.Hash( "position", target, "islocal", false, "time", this.duration, "delay", 0f, "easetype", iTween.EaseType.easeInOutExpo, "ignoretimescale", true ) );
		// With a duration of 0.3, PingPong's length is 0.15, so the Lerp factor goes from 0 up to
		// 0.15 and back. The scale therefore dips to about 0.91 at 0.15 s.
		StartCoroutine( PingPongScale( this.duration, 0.4f ) );
	}
	
	private IEnumerator PingPongScale( float duration, float minScale ) {
		float startTime = Time.realtimeSinceStartup;
		while( (Time.realtimeSinceStartup) < startTime + duration ){
			//経過秒数
			float currentTime = Time.realtimeSinceStartup - startTime;
			//拡縮
			this.transform.localScale	= Vector3.Lerp( Vector3.one, Vector3.one * minScale, Mathf.PingPong( currentTime, duration / 2.0f ) );
			
			yield return null;
		}
		// The loop can end before the factor returns to zero, so the scale is snapped back to
		// exactly one.
		this.transform.localScale	= Vector3.one;
	}

	public void Complete () {
		// Waits 0.2 s, then shrinks the object to zero scale over 0.2 s.
		StartCoroutine( this.TweenScale( 0.2f, 0.2f, 0 ) );
	}

		//拡縮するコルーチン
	private IEnumerator TweenScale( float duration, float delayTime, float endScale ) {
		float endDelaytime = Time.realtimeSinceStartup + delayTime;

		while( (Time.realtimeSinceStartup) < endDelaytime ){ yield return null;	}

		float startTime = Time.realtimeSinceStartup;
		while( (Time.realtimeSinceStartup) < startTime + duration ){
						//経過秒数
			float currentTime = Time.realtimeSinceStartup - startTime;
						//拡縮
			this.transform.localScale	= Vector3.Lerp( Vector3.one, Vector3.one * endScale, currentTime / duration );
						
			yield return null;
		}
		
		// Sets the exact end scale, because the last frame's fraction stays below one.
		this.transform.localScale = Vector3.one * endScale;
	}
}
