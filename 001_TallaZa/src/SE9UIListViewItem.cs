using UnityEngine;
using System.Collections;

public class SE9UIListViewItem : MonoBehaviour {
	[HideInInspector]
    public SE9UIListView listView;
	private Hashtable settings;
	
    public bool Active
    {
        set
        {
            gameObject.SetActive(value);
        }
    }
	
	public Hashtable Settings
	{
		get{ return settings; }
		set
		{
			// A null value is replaced with an empty table, so Settings is never null once
			// assigned and ApplySettings can read it directly.
			if(value == null)
				settings = new Hashtable();
			else
				settings = value;
			
			ApplySettings();
		}
	}


    protected virtual void Awake()
    {
    }

	protected virtual void Start () 
    {
	}
	
	public void Click()
	{
		// Requires listView to be set, which AddItem always does before assigning Settings.
		listView.Select(this, Settings);
	}

    public virtual void ApplySettings()
    {
    }
	
	/// <summary>
	/// Called by ListView when enter the camera view.
	/// </summary>
	protected virtual void OnItemCameIntoView()
	{
		// override me!
	}
	
	/// <summary>
	/// Called by ListView when leave the camera view.
	/// </summary>
	protected virtual void OnItemWentOutOfView()
	{
		// override me!
	}
	
	protected virtual void OnDestroy()
	{
	}

    public virtual void OnLoad()
    {
    }

    public virtual void OnUnload()
    {
    }
}
