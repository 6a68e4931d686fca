/*
 * Keeps the pet visits from the latest auth response as a read-only copy of the list, replaced
 * whole on each Store call.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

public class AuthResponseStore : SE9Singleton<AuthResponseStore> {

    public ReadOnlyCollection<PlayerPetVisit> PlayerPetVisits { get; private set; }

    public void Store(AuthAPI.Response response) {
        PlayerPetVisits = new List<PlayerPetVisit>(response.PlayerPetVisits).AsReadOnly();
    }
}
