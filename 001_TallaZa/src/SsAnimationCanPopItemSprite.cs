/*
 * Shows a collectible item through an SsSprite. Both the waiting pose and the collecting animation
 * come from the container that PlayerCanPopItem loads for each sequenceIndex. When that load
 * returns null, the three methods that use it log a warning and leave the sprite as it was, and no
 * finish callback runs.
 */
using System;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// Spriteを使うCanPopItemPlayerのプレハブにアタッチするコンポーネント。アニメーションは作らなくてよいのでアタッチするだけ。
/// </summary>
[RequireComponent(typeof(MeshRenderer), typeof(SsSprite))]
public class SsAnimationCanPopItemSprite : CanPopItemSpriteBase {
	/// <summary>
	/// このアイテムのスプライトを表示しているSS
	/// </summary>
	SsSprite ssSprite;

	void Awake(){
		ssSprite = GetComponent<SsSprite>();	
	}

	/// <summary>
	/// Plays customCollectingAnimation once from its reset state and passes this sprite to
	/// onPlayingFinished when the animation finishes.
	/// </summary>
	public override void PlayCollectingAnimation(int sequenceIndex, Action<CanPopItemSpriteBase> onPlayingFinished) {

		var container = this.PlayerCanPopItem.LoadAnimationContainer (sequenceIndex);
		if (container == null) {
			Debug.LogWarning ("Failed to load can pop item animation container.");
			return;
		}
		ssSprite.Animation = container.customCollectingAnimation;
		ssSprite.ResetAnimationStatus();
		ssSprite.AnimationFinished = (SsSprite _) => {
			if(onPlayingFinished != null) {
				onPlayingFinished(this);	
			}
		};
		ssSprite.PlayCount = 1;
		ssSprite.Play();
	}

	public override void PauseWaitingToBeCollected(int sequenceIndex) {
		var container = this.PlayerCanPopItem.LoadAnimationContainer (sequenceIndex);
		if (container == null) {
			Debug.LogWarning ("Failed to load can pop item animation container.");
			return;
		}
		ssSprite.Animation = container.customCollectingAnimation;	
		ssSprite.ResetAnimationStatus();
		// The waiting pose is the same collecting animation, held paused after the reset.
		ssSprite.Pause();
	}

	public override Bounds GetBounds() {
		var mesh = ssSprite._mesh;
		// Without a mesh, this returns a default Bounds with zero centre and zero size.
		return mesh == null ? new Bounds() : mesh.bounds;
	}

	public override bool ShouldPopItemIcon(int sequenceIndex) {
		var container = this.PlayerCanPopItem.LoadAnimationContainer (sequenceIndex);
		if (container == null) {
			Debug.LogWarning ("Failed to load can pop item animation container.");
			return false;
		}
		return container.shouldUsePopItemIcon;
	}

	/// <summary>
	/// renderer is the MeshRenderer that RequireComponent ensures; it is toggled together with the
	/// SsSprite.
	/// </summary>
	void OnEnable(){
		if(ssSprite != null) {
			ssSprite.enabled = true;
		}
		if(renderer != null) {
			renderer.enabled = true;
		}
	}

	void OnDisable() {
		if(ssSprite != null) {
			ssSprite.enabled = false;
		}
		if(renderer != null) {
			renderer.enabled = false;
		}
	}
}
