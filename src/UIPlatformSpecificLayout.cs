/*
 * Copies position, rotation, size, clip region and anchors from a per-platform reference widget
 * onto this object's UIWidget and UIPanel. Awake caches both components, then applies the entry
 * for the running platform, and SetAttributesToContainer can reapply for any flag value. SetTarget
 * runs first because the later steps read the _target it picks and skip all work when it is null.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using PlatformVersioningSystem;

public class UIPlatformSpecificLayout : MonoBehaviour
{
	/// <summary>
	/// Pairs a set of target build platforms with a reference widget that supplies transform, size
	/// and anchors.
	/// </summary>
	[System.Serializable]
	public class UIPlatformDataContainer
	{
		[SerializeField, EnumFlags]
		private BuildPlatformFlags _targetBuilds;
		public BuildPlatformFlags TargetBuilds
		{
			get { return _targetBuilds; }
		}
		
		[SerializeField]
		private UIWidget _Widget;
		public UIWidget Widget
		{
			get { return _Widget; }
		}
		
		public Vector3 GetLocalPosition()
		{
			if(_Widget != null)
				return _Widget.gameObject.transform.localPosition;
			else
				return Vector3.zero;
		}
		
		public Quaternion GetLocalRotation()
		{
			if(_Widget != null)
				return _Widget.gameObject.transform.localRotation;
			else
				return Quaternion.identity;
		}
		
	}
	
	[SerializeField]
	private List<UIPlatformDataContainer> _targetContainers;
	public List<UIPlatformDataContainer> TargetContainers
	{
		get { return _targetContainers; }
	}
	
	UIPlatformDataContainer _target;
	UIWidget _uiWidget;
	public UIWidget Widget
	{
		get { return _uiWidget; }
		set{ _uiWidget = value; }
	}
	UIPanel _uiPanel;
	public UIPanel Panel
	{
		get { return _uiPanel; }
		set{ _uiPanel = value; }
	}
	
	public void Awake()
	{
		_uiWidget = GetComponent<UIWidget>();
		_uiPanel = GetComponent<UIPanel>();
		
		SetAttributesToContainer(BuildPlatformUtil.GetAsFlags(BuildPlatformUtil.GetPlatform()));
	}
	
	public void SetAttributesToContainer(BuildPlatformFlags build)
	{
		SetTarget(build);
		SetPositionToContainer();
		SetAnchorsToContainer();
	}
	
	/// <summary>
	/// When build is a single flag, a container matches when its TargetBuilds include that flag;
	/// there is no break, so the last matching container in list order wins, and no match leaves
	/// _target null.
	/// </summary>
	void SetTarget(BuildPlatformFlags build)
	{
		_target = null;
		for(var i = 0; i < _targetContainers.Count; i++)
		{
			foreach(BuildPlatformFlags flag  in System.Enum.GetValues(typeof(BuildPlatformFlags)))
			{
				if((_targetContainers[i].TargetBuilds & flag) == build)
				{
					_target = _targetContainers[i];
				}
			}	
		}
	}
	
	void SetPositionToContainer()
	{
		if(_target != null && _target.Widget != null)
		{
			transform.localRotation = _target.GetLocalRotation();
			transform.localPosition = _target.GetLocalPosition();
			
			if(_uiPanel != null)
			{
				if(Application.isPlaying == false)
				{
					// Only the width and height (z and w) of the clip region come from the
					// reference; its x and y offset stay as they were.
					Vector4 clipRegion = _uiPanel.baseClipRegion;
					clipRegion.z = _target.Widget.width;
					clipRegion.w = _target.Widget.height;
					_uiPanel.baseClipRegion = clipRegion;
					
					// In edit mode only, any UIScrollView on this object is also reset after the
					// clip change.
					UIScrollView scrollViewController = GetComponent<UIScrollView>();
					if(scrollViewController != null)
						scrollViewController.ResetPosition();
				}
				else
				{
					Vector4 clipRegion = _uiPanel.baseClipRegion;
					clipRegion.z = _target.Widget.width;
					clipRegion.w = _target.Widget.height;
					_uiPanel.baseClipRegion = clipRegion;
				}
				
				// Runs on both paths; the coroutine waits one frame before letting a
				// UIInventoryItemList on this object finalize its position.
				StartCoroutine(WaitThenFinalizeScrollViewPosition());
			}
			
			if(_uiWidget != null)
			{
				_uiWidget.width  = _target.Widget.width;
				_uiWidget.height = _target.Widget.height;
			}
		}
	}
	
	System.Collections.IEnumerator WaitThenFinalizeScrollViewPosition()
	{
		yield return null;
		UIInventoryItemList scrollViewController = GetComponent<UIInventoryItemList>();
		if(scrollViewController != null)
			scrollViewController.FinalizeScrollviewPosition();
	}
	
	void SetAnchorsToContainer()
	{
		if(_target != null && _target.Widget != null)
		{
			if(_uiWidget != null)
			{
				// The same four anchors from the reference go to both the widget and the panel,
				// whichever of them exist.
				_uiWidget.bottomAnchor = _target.Widget.bottomAnchor;
				_uiWidget.topAnchor	   = _target.Widget.topAnchor;
				_uiWidget.leftAnchor   = _target.Widget.leftAnchor;
				_uiWidget.rightAnchor  = _target.Widget.rightAnchor;
			}
			
			if(_uiPanel != null)
			{
				_uiPanel.bottomAnchor = _target.Widget.bottomAnchor;
				_uiPanel.topAnchor	  = _target.Widget.topAnchor;
				_uiPanel.leftAnchor   = _target.Widget.leftAnchor;
				_uiPanel.rightAnchor  = _target.Widget.rightAnchor;
			}
		}
	}
}
