/*
 * Singleton that keeps the player's resource-injection slots and applies their asset bundle data
 * only while a player scene is active. Before each scene switch it injects all slot data on
 * entering a player scene and removes the applied entries on leaving. A non-null appliedEntries
 * marks the applied state, and Initialize must run before the other members.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EVVEVEX.Promise;
using TallaZa;
using TallaZa.Data;

public class ResourceInjectionSlotManager : SE9Singleton<ResourceInjectionSlotManager> {
	PlayerResourceInjectionSlotSet injectedResourceData;
	LSAssetBundleDownloader assetBundleDownloader;

	List<LSInjectableResources.Entry> appliedEntries;

	public void Initialize(StreetContext context) {
		this.injectedResourceData = context.PlayerResourceInjectionSlots;
		
		assetBundleDownloader = new LSAssetBundleDownloader();

		LSGameManager gameManager = LSGameManager.Instance;
		gameManager.OnBeforeSceneSwitched += GameManager_OnBeforeSceneSwitched;
	}

	void GameManager_OnBeforeSceneSwitched() {
		if(LSGameManager.IsPlayerScene) {
			// Injects only once per stay in player scenes; later slot changes go through
			// ForceUpdateResources.
			if(appliedEntries == null) {
				var datas = injectedResourceData.Select(x => x.AssetBundleData).Compact();
				appliedEntries = LSInjectableResources.Inject(datas).ToList();
			}
		} else {
			if(appliedEntries != null) {
				LSInjectableResources.Remove(appliedEntries);
				appliedEntries = null;
			}
		}
	}

	public IPromise Inject(int slot, AssetBundleData data) {
		AssetBundleData discardData;
		injectedResourceData.OnInject(slot, data, out discardData);
		// Slot data is always updated, but outside the player scene nothing is downloaded and an
		// empty promise is returned.
		if(appliedEntries == null) {
			return Promise.Empty;
		}

		return assetBundleDownloader.Download(data).Then(() => {
			// Checked again because the scene may switch while the download is pending.
			if(appliedEntries == null) {
				return;
			}
			ForceUpdateResources();
		});
	}

	public void Remove(int slot) {
		AssetBundleData discardData;
		injectedResourceData.OnRemove(slot, out discardData);
		// Outside the player scene, only the slot data is updated.
		if(appliedEntries != null) {
			ForceUpdateResources();
		}
	}

	/// <summary>
	/// Rebuilds fully: it removes all applied entries, then injects the data of every slot again.
	/// </summary>
	void ForceUpdateResources() {
		if(appliedEntries != null) {
			LSInjectableResources.Remove(appliedEntries);
		}

		var datas = injectedResourceData.Select(x => x.AssetBundleData).Compact();
		appliedEntries = LSInjectableResources.Inject(datas).ToList();
	}
}
