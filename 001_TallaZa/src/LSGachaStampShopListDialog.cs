using UnityEngine;
using UniLinq;
using TallaZa.Data;

/// <summary>
/// Adds nothing to the base dialog besides refusing duplicate windows.
/// </summary>
public class LSGachaStampShopListDialog : SE9UIDialog
{
	public Transform topLeft;
	public Transform bottmRight;
	public GameObject noItemArea;
	public LSUILabel goldMarbleLabel;

	LSCloseOverlap closeButton;

	public override bool AllowsDuplicates { get { return false; } }

	#region implemented abstract members of SE9UIDialog

	protected override void Awake() {
		base.Awake ();
	}

	protected override void Update() {
		base.Update();
	}

	public override void Close ()
	{
		base.Close ();
	}

	#endregion
}
