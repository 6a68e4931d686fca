/*
 * Dialog shown after a pet evolves into a larva. It draws the larva sprite from PlayerPet's
 * LarvaId and plays the evolution-end sound once the base show finishes; submitting runs the
 * evolution through PetManager and closes.
 */
using EVVEVEX;
using System.Collections;
using UnityEngine;

public class LSPetEvolveLarvaDialog : SE9UIDialog
{
	public static LSPetEvolveLarvaDialog Instance
	{
		get;
		private set;
	}
		
	public PetSprite petSprite;
	public PlayerPet PlayerPet { get; set; }

	protected override void Awake ()
	{
		base.Awake ();

		Instance = this;
	}

	protected override IEnumerator OnShow ()
	{
		if (this.PlayerPet == null)
		{
			Debug.LogError ("Please set PlayerPet property.");
		}
		else
		{
			// LarvaId is nullable, and Value throws when it has no value.
			petSprite.Pet = SE9Singleton<PetManager>.Instance.GetPetTableItem(this.PlayerPet.LarvaId.Value);
		}
		yield return StartCoroutine (base.OnShow ());
		PetUtility.PlaySE (PetSoundEffectTag.EndOfEvolutionToLarva);
	}



	/// <summary>
	/// Redraws from PetManager's current egg or larva, not from PlayerPet.
	/// </summary>
	public void UpdateValue()
	{
		var playerPet = SE9Singleton<PetManager>.Instance.PlayerEggOrLarva;

		petSprite.Pet = SE9Singleton<PetManager>.Instance.GetPetTableItem (playerPet.LarvaId.Value);
	}

	private void OnPetEvolutionLarvaSubmit ()
	{
		SE9Singleton<PetManager>.Instance.ExecuteEvolutionLarva ();
		Close ();
	}
}
