/*
 * Shows this mesh while the carnival is open, fading the material's "_Factor" along an alpha curve
 * and cycling through the listed textures. A state-change event from the carnival singleton is
 * subscribed in Awake and removed in OnDestroy, and it starts or stops a coroutine. The coroutine
 * keeps running while isCarnivalOpen is set; stopping clears that flag and hides the renderer.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class CarnivalSkyChanger : MonoBehaviour
{
	private const float TEXTURE_CHANGE_INTERVAL = 1f;

	[SE9ResourcePath(typeof(Texture2D))]
	public string[] texturePaths;
	public AnimationCurve alphaAnimationCurve;

#pragma warning disable 0649
	[SerializeField]
	private Material material;
#pragma warning restore 0649

	private MeshRenderer meshRenderer;
	private bool isCarnivalOpen = false;
	private Carnival carnival;

	private void Awake()
	{
		meshRenderer = GetComponent<MeshRenderer>();
		carnival = Carnival.Instance;
		carnival.OnCarnivalStateChanged += Carnival_OnCarnivalStateChanged;
	}

	private void Carnival_OnCarnivalStateChanged(bool open)
	{
		// Events that arrive while this component is disabled or inactive are ignored, so the sky
		// neither starts nor stops then.
		if (isActiveAndEnabled)
		{
			if (open)
			{
				StartCarnivalSkyChange(TEXTURE_CHANGE_INTERVAL);
			}
			else
			{
				StopCarnivalSkyChange();
			}
		}
	}

	/// <summary>
	/// 카니발 하늘 전환 시작.
	/// </summary>
	public void StartCarnivalSkyChange(float changeTime)
	{
		StartCoroutine(CarnivalSkyChange(changeTime));
	}

	private IEnumerator CarnivalSkyChange(float changeTime)
	{
		isCarnivalOpen = true;
		meshRenderer.enabled = true;

		// 마지막 키의 시간을 변화시간으로 수정함
		if (alphaAnimationCurve.keys != null &&
			alphaAnimationCurve.keys.Length > 0)
		{
			// The curve's last key is moved to changeTime with value 1, so each fade pass reaches
			// 1 just as it ends and the textures switch.
			alphaAnimationCurve.MoveKey(alphaAnimationCurve.keys.Length - 1, new Keyframe(changeTime, 1f));
		}

		int texIndex = 0;
		//time이 0일 때 i번째 텍스쳐와 변화율 0이 셋팅됨
		while (isCarnivalOpen)
		{
			float time = 0;
			// Each pass evaluates the curve once per frame from time 0 until time reaches
			// changeTime, then switches textures.
			while (time < changeTime)
			{
				float alpha = alphaAnimationCurve.Evaluate(time);
				RefreshAlpha(alpha);

				time += Time.deltaTime;

				yield return null;
			}

			if (texturePaths != null && texturePaths.Length > 0)
			{
				// The modulo wraps the index; with 3 paths the passes use 0, 1, 2, 0 and so on.
				this.SwitchImage(texIndex % texturePaths.Length);
			}
			++texIndex;
		}
	}

	/// <summary>
	/// 카니발 하늘 전환 중지.
	/// </summary>
	public void StopCarnivalSkyChange()
	{
		// Clearing the flag ends the coroutine only after its current pass and texture switch, but
		// the renderer is hidden at once.
		isCarnivalOpen = false;
		HideTexture();
	}

	private void HideTexture()
	{
		meshRenderer.enabled = false;
	}

	protected void RefreshAlpha(float factor)
	{
		material.SetFloat("_Factor", factor);
	}

	//texture 변경
	protected void SwitchImage(int index)
	{
		// Pairs the current texture with the next one, wrapping around; with 3 paths, index 2
		// pairs with 0.
		int nextIndex = (index + 1) % texturePaths.Length;

		material.SetTexture("_BlendedTex", LoadTexture(index));
		material.SetTexture("_BlendingTex", LoadTexture(nextIndex));
	}


	private Texture2D LoadTexture(int idx)
	{
		return LSInjectableResources.Load<Texture2D>(texturePaths[idx]);
	}

	private void OnDestroy()
	{
		if (carnival != null)
		{
			carnival.OnCarnivalStateChanged -= Carnival_OnCarnivalStateChanged;
		}
	}
}
