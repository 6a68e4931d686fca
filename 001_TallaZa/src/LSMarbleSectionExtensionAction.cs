/*
 * Marble-paid action that extends one scene's land in one direction. It is built either from
 * values when the purchase starts or from a stored dictionary. GetDataDictionary adds sceneId and
 * direction as ints to the base class's data. When executed, it calls LSSectionManager.AddSection
 * first and only then logs the spend. A logging IOException becomes a warning, and any other
 * exception is reported; neither is rethrown after the section has been added.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;


public class LSMarbleSectionExtensionAction : LSMarbleRemoveAction
{
	/// <summary>
	/// Item type code handed to the base class together with the marble count.
	/// </summary>
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_011";
	
	public LSMarbleSectionExtensionAction(
		TallaZa.Data.GameContext context, int removedMarbles, scenes_id sceneId, SectionListDirection direction)
		: base(context, LSMarbleActionType.SectionExtension, removedMarbles, ITEM_TYPE_CODE)
	{
		this.SceneId = sceneId;
		this.Direction = direction;
	}
	
	public LSMarbleSectionExtensionAction(
		TallaZa.Data.GameContext context, Dictionary<string, object> data)
		: base(context, data)
	{
		// set scene id
		this.SceneId = (scenes_id)GetSafely<long>(data, "sceneId");
		
		// set section extension
		this.Direction = (SectionListDirection)GetSafely<long>(data, "direction");
	}
	
	public scenes_id SceneId { get; private set; }
	public SectionListDirection Direction { get; private set; }
	
	public override Dictionary<string, object> GetDataDictionary()
	{
		Dictionary<string, object> dataClone = base.GetDataDictionary();
		
		// update scene info
		dataClone["sceneId"] = (int)this.SceneId;
		
		// update section extension info
		dataClone["direction"] = (int)this.Direction;
		
		return dataClone;
	}
	
	protected override void ExecuteAction()
	{
		// add section
		LSSectionManager.AddSection(this.SceneId, this.Direction);
		
		// log
		try {
			APISingletonModel<LogConsumptionAPI>.Instance.LogAreaExpanded(
				this.MarbleAmount, this.SceneId);
		} catch (IOException ioException) {
			Debug.LogWarning("An IOException thrown while logging cash payment: " + ioException);
		} catch (Exception unexpectedException) {
			Debug.LogException(unexpectedException);
			
			// send log to login server
			LSErrorReport.OnUnexpectedException(
				unexpectedException, LSErrorReportType.UnexpectedException);
		}
	}
}
