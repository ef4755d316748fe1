/*
 * Drives the Fading value of the CS_Cloud on the same GameObject in an endless cycle. It ramps
 * linearly from 1 to 0 over duration seconds, pauses for waitDuration, ramps back to 1, pauses and
 * repeats.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public partial class FadeCloud : MonoBehaviour
{
    public float duration;
    public float waitDuration;
    private CS_Cloud m_Cloud;
    private float m_PassedTime;

    public FadeCloud()
    {
        duration = 10f;
        waitDuration = 3f;
    }

    public virtual void OnEnable()
    {
        m_Cloud = this.GetComponent<CS_Cloud>();

        if (m_Cloud != null)
            StartCoroutine(Fading());
        else
            Debug.LogError("FadeCloud script is not in a GameObject that contains a CS_Cloud!");
    }

    public virtual IEnumerator Fading()
    {
        yield return null;

        while (true)
        {
            m_PassedTime = 0;
            while (m_PassedTime < duration)
            {
                m_Cloud.Fading = 1.0F - m_PassedTime / duration;
                m_PassedTime += Time.deltaTime;
                yield return null;
            }
            m_Cloud.Fading = 0;
            yield return new WaitForSeconds(waitDuration);

            m_PassedTime = 0;
            while (m_PassedTime < duration)
            {
                // After 4 of 10 seconds this gives 0.4. The last value inside the loop stays below
                // 1, so the line after the loop sets 1 exactly.
                m_Cloud.Fading = m_PassedTime / duration;
                m_PassedTime += Time.deltaTime;
                yield return null;
            }
            m_Cloud.Fading = 1.0F;
            yield return new WaitForSeconds(waitDuration);
        }
    }

    public virtual void Main()
    {
    }
}
