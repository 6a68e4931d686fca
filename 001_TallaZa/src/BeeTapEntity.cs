/*
 * Drives a tappable bee that flies in from a spawn point beside the right scroll object with a
 * sine wobble. When tapped while active, it flies off up and left, shows an icon and can add one
 * to a stored item count. A tap, leaving the left limit trigger, and becoming visible while
 * inactive each schedule Move after timeApparition, as Start does. Move respawns the bee, moves
 * the limit trigger and sets isValid, which gates both tap handling and Update's steering.
 */
using UnityEngine;

/// <summary>
/// This class permits to obtain a bee on the sreen
/// that will allow the player to obtain flowers
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class BeeTapEntity : LSTapEntity {
	
	public float moveSpeed;
	public Vector2 moveDirection;
	public float frequency;
	public float amplitude;
	public float timeApparition;
	public Vector3 spawnOffset;
	public Vector3 anchorOffset;
	public Vector3 limitOffset;
	public bool storeInDatabase;
	public float offScreenSpeed;
	public bool isValid;
	public SsAnimation beforeTap;
	public SsAnimation afterTap;
	private Transform rightLoc;
	private Transform leftLoc;
	private Transform cachedTransform;
	private Transform endSceneTrigger;
	private SsSprite sprite;

	protected override void Start() {
		base.Start();	
		
		//find location
		rightLoc = GameObject.FindWithTag("RightScrollObject").transform;
		leftLoc = GameObject.FindWithTag("LeftScrollObject").transform;
		cachedTransform = transform;
		endSceneTrigger = GameObject.FindWithTag("SceneLimitLeft").transform;
		sprite = GetComponent<SsSprite>();
		Invoke ("Move", timeApparition);
	}
	
	/// <summary>
	/// Callback to draw gizmos only if the object is selected.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		// Looks the tagged objects up on every draw instead of using the cached fields, since
		// Start has not run when gizmos are drawn in the editor.
		Vector3 p = GameObject.FindWithTag("RightScrollObject").transform.position; 
		Vector3 objectLocation = p + spawnOffset;
		Gizmos.DrawSphere(objectLocation, 0.05F);
		
		Gizmos.color = Color.red;
		Vector3 l = GameObject.FindWithTag("LeftScrollObject").transform.position;
		Vector3 sceneLimitLocation = l + limitOffset;			
		Gizmos.DrawSphere(sceneLimitLocation, 0.05F);
	}
	
	protected override void OnTapDetected(TapGesture gesture) {
		if(!isValid) {
			return;
		}
		isValid = false;
		sprite.Animation = afterTap;
		Vector3 iconPosition = cachedTransform.localPosition + anchorOffset;
		ShowIconAtPosition(iconPosition);
		
		// The Vector2 converts to a Vector3 with z of zero, and normalizing keeps the exit speed
		// at offScreenSpeed. Update leaves this velocity alone because isValid is now false.
		rigidbody.velocity = new Vector2(-1,1).normalized * offScreenSpeed;
		if(storeInDatabase == true) {
			LSGameManager.GameContext.Street.PlayerItems.IncrementItem(15, 1);
		}
		Invoke ("Move", timeApparition);
	}
	
	
	private void Update()
	{
		if(isValid) {
			// Only y changes, so the x set in the inspector fixes the heading. Normalizing keeps
			// the speed at moveSpeed however large the wobble: directions (-1, 1) and (-1, 0) both
			// move at moveSpeed.
			moveDirection.y = Mathf.Sin(Time.time * frequency) * amplitude;
			rigidbody.velocity = moveDirection.normalized * moveSpeed;
		}
	}
	
	private void Move() {
		sprite.Animation = beforeTap;
		if (rightLoc != null)
		{
			Respawn();
		}
		if(ssSprite != null)
		{
			ssSprite.Play ();
		}
		isValid = true;
	}
	
	private void OnTriggerExit(Collider c) {
		if(c.CompareTag("SceneLimitLeft") == true) {
			rigidbody.velocity = Vector3.zero;
			Invoke ("Move", timeApparition);
		}
	}
	
	private void Respawn() {
		cachedTransform.position = rightLoc.position + spawnOffset;
		
		// The limit trigger moves on every respawn, so OnTriggerExit fires relative to the left
		// scroll object's current position.
		endSceneTrigger.position = leftLoc.position + limitOffset;
	}
	
	private void OnBecameVisible() {
		if(!isValid) {
			rigidbody.velocity = Vector3.zero;
			Respawn();
			Invoke ("Move", timeApparition);
		}
	}
}
