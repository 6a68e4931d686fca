/*
 * A Unity component that survives scene loads, makes sure the controller singleton is set up on
 * Awake, and exposes public methods that forward to it.
 */
using UnityEngine;
using LGLANUnity;

public class LGLANUnityBehavior : MonoBehaviour {
  /// <summary>
  /// Not applied to this object anywhere in this class.
  /// </summary>
  public static readonly string gGameObjectName = "LGLANUnityGameObject";

  // Use this for initialization
  void Start() {
    Debug.Log ("LGLANUnityBehavior Start() called!!!!!!!!!!!!");
  }

  // Update is called once per frame
  void Update() {

  }

  void Awake() {
    DontDestroyOnLoad (transform.gameObject);
    // Reading Instance already runs initialize, so this explicit call does nothing more.
    LGLANUnityController.Instance.initialize ();
    Debug.Log("LGLANUnityBehavior Awake() called!!!!!!!!!!!!");
  }

  void OnDestroy() {
    LGLANUnityController.Instance.cleanObject ();
    Debug.Log("LGLANUnityBehavior OnDestroy() called!!!!!!!!!!!!");
  }

  public void initLANSDK(string appId, string userId, string phase){
	  LGLANUnityController.Instance.init (appId, userId, phase);
  }

  public void showBoard(string category) {
    LGLANUnityController.Instance.showBoard (category);
  }
  public void showBoardWithTermsId(string category, string termsId, string title) {
	LGLANUnityController.Instance.showBoardWithTermsId(category, termsId, title);
  }
}
