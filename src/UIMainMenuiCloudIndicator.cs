/*
 * Spins an indicator each frame at ten times the speed field, for example 350 degrees per second
 * at the default 35. It fades the panel in when document reconciliation runs while the panel is
 * marked hidden. HidePanel fades the panel out and clears that mark only after the tween duration
 * has passed in real time.
 */
using UnityEngine;
using System.Collections;

public class UIMainMenuiCloudIndicator : MonoBehaviour {
	[SerializeField]
	private Transform _spinningIndicator;
	
	[SerializeField]
	private float _spinningIndicatorRotationSpeed = 35f;
	
	/// <summary>
	/// This starts true, so Update fades the panel in only after HidePanel has run and its wait has
	/// ended.
	/// </summary>
	private bool _isShowing = true;
	
	void Update()
	{
		if(_spinningIndicator != null)
		{
			_spinningIndicator.Rotate(Vector3.forward * 10 * _spinningIndicatorRotationSpeed * Time.deltaTime);
		}
		
		if(iCloudCurrentlySyncing() && !_isShowing)
		{
			ShowPanel();
		}
	}
	
	#region UIPanel Control
	
	void ShowPanel(float tweenDuration = 0.5f)
	{
		_isShowing = true;
		
		TweenAlpha tween = UITweener.Begin<TweenAlpha>(gameObject, tweenDuration);
		tween.from = 0;
		tween.to = 1;
	}
	
	void HidePanel(float tweenDuration = 1f)
	{
		TweenAlpha tween = UITweener.Begin<TweenAlpha>(gameObject, tweenDuration);
		tween.from = 1;
		tween.to = 0;
		
		StartCoroutine(WaitThenUpdateShowState(tweenDuration));
	}
	
	IEnumerator WaitThenUpdateShowState(float timeToWait)
	{
		RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
		timer.StartTimer(timeToWait);
		
		while(timer.Iterate())
		{
			yield return null;
		}
		
		_isShowing = false;
	}
	
	#endregion
	
	private bool iCloudCurrentlySyncing()
	{
		return iCloudDocumentsBackup.IsReconciling;
	}
}
