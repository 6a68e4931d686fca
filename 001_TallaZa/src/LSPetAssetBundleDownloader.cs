/*
 * Gathers pet asset bundles. At launch it takes the requirements of owned pets and visiting pets,
 * handled alike as IAssetBundleRequirer; nothing is prefetched. The two Download overloads fetch
 * bundles for a pet definition or for a player's pet on demand.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;

public class LSPetAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    
    public EVVEVEX.Promise.IPromise Download(PetData pet)
    {
        var assetBundleList = pet.GetAssetBundleRequirements();

        return Download(assetBundleList);
    }
    
    public EVVEVEX.Promise.IPromise Download(PlayerPet pet)
    {
        var assetBundleList = pet.GetAssetBundleRequirements();

        return Download(assetBundleList);
    }
    
    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        // Street is not null-checked, so street data must be loaded before this runs.
        var street = LSGameManager.GameContext.Street;

        return street.PlayerPets.Cast<IAssetBundleRequirer>()
            .Concat(street.PlayerPetVisits.Cast<IAssetBundleRequirer>())
            .Compact()
            .SelectMany(pet => pet.GetAssetBundleRequirements());
    }

    public override IEnumerable<AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        return Enumerable.Empty<AssetBundleDownloadEntry>();
    }
}
