/*
 * Applies per-platform, per-resolution overrides to one UI widget at Start. It picks the first
 * config whose platform and reference size exactly equal the running platform and Screen size. It
 * then sets the texture, position and scale from that config, skipping any field that is null or
 * zero. If no config matches, nothing changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ Serializable ]
public class SerializableUIConfig
{
	public RuntimePlatform platform;
	public int referenceWidth;
	public int referenceHeight;
	
	public Texture texture;
	
	public bool useAnchorOffset;
	public Vector2 position;
	public Vector2 pixelSize;
}

public class StatusBarAdjuster : MonoBehaviour
{
	public List<SerializableUIConfig> config;
	
	private void Start()
	{
		var currentConf = from c in config
				where c.platform == Application.platform
				select c;
		
		int height = Screen.height;
		int width = Screen.width;
				
		foreach(var conf in currentConf)
			if(conf.referenceWidth == width && conf.referenceHeight == height)
			{
				SetUIWidget(conf);
				break;
			}
	}
	
	
	private void SetUIWidget(SerializableUIConfig conf)
	{
		SE9Logger.LogDebug("Setting widget with name " + gameObject.name);
		
		Transform widget = transform;
		
		if(conf.texture != null)
		{
			UITexture t = GetComponent<UITexture>();
			if(t)
				t.mainTexture = conf.texture;
		}
		
		// A zero position means no override. useAnchorOffset sends the value to
		// UIAnchor.relativeOffset instead of localPosition.
		if(conf.position != Vector2.zero)
		{
			if(conf.useAnchorOffset)
			{
				UIAnchor anchor = GetComponent<UIAnchor>();
				if(anchor)
					anchor.relativeOffset = conf.position;
			}
			else
				widget.localPosition = new Vector3(conf.position.x,
										conf.position.y,
										widget.localPosition.z);
			
		}
		
		// pixelSize is applied as localScale, and only when both axes are nonzero; z keeps its
		// current value.
		if(conf.pixelSize.x != 0 && conf.pixelSize.y != 0)
			widget.localScale = new Vector3(conf.pixelSize.x,
											conf.pixelSize.y,
											widget.localScale.z);
			
			
	}
}
