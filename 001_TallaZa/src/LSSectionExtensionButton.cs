/*
 * Button component that opens the section extension dialog for its inspector-set direction.
 */
using UnityEngine;

public class LSSectionExtensionButton : MonoBehaviour {
	private LSSectionManager section;
	public SectionListDirection direction;
	
	void Start () {
		this.section = SE9Singleton<LSSectionManager>.Instance;
	}
	
	private void ClickScroll() {
		this.section.OnDialog(this.direction);
	}
}
