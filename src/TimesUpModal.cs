/*
 * A UIModal subclass that adds no state or behavior of its own.
 */
using MivoNor.UI;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TimesUpModal : UIModal
{

    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}
}
