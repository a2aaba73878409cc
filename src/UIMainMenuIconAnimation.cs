using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UISpriteAnimation))]	// Make sure UISpriteAnimation is worked.
public class UIMainMenuIconAnimation : MonoBehaviour 
{
	void OnEnable() 
	{
        // Started by name so OnDisable can stop it with StopCoroutine; a disabled object halts its
        // coroutines anyway, and each OnEnable starts one fresh loop.
        StartCoroutine("TwistedCoroutine");
	}
	
    void OnDisable()
    {
        StopCoroutine("TwistedCoroutine");
    }


    // Private function.
    private IEnumerator TwistedCoroutine()
    {
        while (true)
        {
            // Normal time change sprite name.
            GetComponent<UISpriteAnimation>().namePrefix = "normal_";
            // Float Range is inclusive, so the normal phase lasts 4 to 10 seconds, roughly ten
            // times the twisted phase.
            float normalAnimationTime = Random.Range(4.0f, 10.0f);
            yield return new WaitForSeconds(normalAnimationTime);

            // Twisted time change sprite name (Twisted time is shoter).
            GetComponent<UISpriteAnimation>().namePrefix = "twisted_";
            // Twisted phase lasts 0.4 to 1.2 seconds before looping back to normal.
            float twistedAnimationTime = Random.Range(0.4f, 1.2f);
            yield return new WaitForSeconds(twistedAnimationTime);
        }
    }
}
