/*
 * Declares a panel whose Start and Update methods do nothing.
 */
using UnityEngine;
using TallaZa.Data;

public class LSTest1Panel : SE9UIPanel
{

    void Start()
    {

    }

    protected override void Update()
    {
       
    }
    

}
