/*
 * Runs one round of the sweets catch minigame. Start runs as a coroutine. It finds the shooter,
 * copies settings into it, moves and zooms the camera, adds a tap filter for the game camera,
 * locks scrolling and starts shooting. Finish stops the shooter, sends OnGameFinished to the
 * sweets, removes the filter, releases the lock and raises Finished. Each shot sweet stays
 * subscribed until it is caught, which counts it by type, or it lands, which ends the round. Each
 * method does its work once; repeat calls only log a warning.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;


namespace TallaZa.SweetsCatchGame
{
	public class SweetsCatchGame
	{
		public const string GAME_LAYER = "MiniGame";

		public Action<SweetsCatchGame> Started;
		public Action<SweetsCatchGame> Finished;
		public Action<SweetsCatchGame, SweetsCatchGameSweet> OnOneSweetCatched;

		private Camera gameCam;

		public SweetsCatchGame (SweetsCatchSettings settings)
		{
			Settings = settings;
			gameCam = NGUITools.FindCameraForLayer(LayerMask.NameToLayer(GAME_LAYER));
		}

		public bool IsStarted { get; private set; }

		public bool IsFinished { get; private set; }

		public bool InSession {
			get { return IsStarted && ! IsFinished; }
		}

		public int CountOfItemCatches { get; private set; }

		public int CountOfHeartCatches { get; private set; }

		public float ShootingIntervalMean {
			get { return Shooter == null ? 0 : Shooter.ShootingIntervalMean; }
		}
		

		public SweetsCatchGameShooter Shooter { get; private set; }

		public SweetsCatchSettings Settings { get; private set; }

		/// <summary>
		/// ゲームを開始します。
		/// </summary>
		public IEnumerator Start ()
		{
			
			if (IsStarted)
			{
				Debug.LogWarning("already started.");
				yield break;
			}
			// Set before any yield, so callers see the round as started as soon as the coroutine
			// begins.
			IsStarted = true;
			
			Shooter = UnityEngine.GameObject.FindObjectOfType<SweetsCatchGameShooter>();
			
			// With no shooter the round counts as started but never shoots.
			if (Shooter == null)
				yield break;
			
			Shooter.ShotItemSprite = Settings.ShotItemSprite;
			Shooter.intervalMin = Settings.MinShootingInterval;
			Shooter.itemAppearanceProbability = Settings.SweetItemAppearanceProbability;

			var scrollManager = SE9Singleton<LSScrollManager>.Instance;
			
			yield return scrollManager.MoveCameraInFrontOf(Shooter.transform, false);
			// Finish may run during the camera move, for example on a scene switch; the round
			// stops here without starting to shoot.
			if (IsFinished)
				yield break;
			scrollManager.Zoom(float.NegativeInfinity);
			
			TapManager tapManager = TapManager.Instance;
			tapManager.CanReceiveGesture += FilterTap;
			
			scrollManager.AcquireLock();
			
			Shooter.Shooted += OnSweetShooted;
			Shooter.StartShooting();
			
			if (Started != null) {
				Started (this);
			}
		}

		/// <summary>
		/// ゲームを終了します。
		/// </summary>
		public void Finish ()
		{
			if(! IsStarted)
			{
				Debug.LogWarning("not yet started.");
				return;
			}
			if (IsFinished)
			{
				Debug.LogWarning("already finished");
				return;
			}
			IsFinished = true;
			
			if (Shooter != null)
			{
				Shooter.StopShooting();
				Shooter.Shooted -= OnSweetShooted;
				// After this, ShootingIntervalMean reads 0.
				Shooter = null;
			}
			
			var sweets =
				UnityEngine.Object.FindObjectsOfType<SweetsCatchGameSweet>().Where(x => x != null);
			
			foreach(var sweet in sweets)
			{
				sweet.SendMessage("OnGameFinished");
			}
			
			TapManager tapManager = TapManager.Instance;
			tapManager.CanReceiveGesture -= FilterTap;
			SE9Singleton<LSScrollManager>.Instance.ReleaseLock();
			
			if (Finished != null) {
				Finished (this);
			}
		}

		private void OnSweetShooted(SweetsCatchGameShooter shooter, SweetsCatchGameSweet sweet)
		{
			sweet.Catched += OnSweetCatched;
			sweet.FalledOnGround += OnSweetFalledOnGround;
		}
		
		private void OnSweetCatched(SweetsCatchGameSweet sweet)
		{
			switch(sweet.Type)
			{
			case SweetType.Item:
				CountOfItemCatches++;
				break;
			case SweetType.Heart:
				CountOfHeartCatches++;
				break;
			}
			
			if (OnOneSweetCatched != null) {
				OnOneSweetCatched (this, sweet);
			}
			
			UnsubscribeSweetEvents(sweet);
		}

		private void OnSweetFalledOnGround(SweetsCatchGameSweet sweet)
		{
			// A single sweet reaching the ground ends the whole round.
			Finish();
			UnsubscribeSweetEvents(sweet);
		}

		private void UnsubscribeSweetEvents(SweetsCatchGameSweet sweet)
		{
			sweet.Catched -= OnSweetCatched;
			sweet.FalledOnGround -= OnSweetFalledOnGround;
		}

		public static bool CanStartGame()
		{
			if (LSGameManager.CurrentScene != scenes_id.Sweets)
				return false;

			if (UnityEngine.GameObject.FindObjectOfType<SweetsCatchGameShooter>() == null)
				return false;

			return true;
		}

		public bool FilterTap (TapGesture gesture)
		{
			if (gameCam == null)
				return false;
			
			Ray ray = gameCam.ScreenPointToRay(gesture.Position);
			RaycastHit hit;
			// Returns true only when the tap ray hits a collider on a layer the game camera
			// renders, and false when there is no game camera.
			return Physics.Raycast(ray, out hit, float.PositiveInfinity, gameCam.cullingMask);
		}
	}
}
