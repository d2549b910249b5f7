/*
 * Mirrors Unity log messages into an on-screen list. While enabled, it listens on
 * Application.logMessageReceived and adds one uiItem under uiList for each warning, error,
 * exception, assert or plain log, coloured by type. Show and Hide slide the panel by 1080 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogUI : MonoBehaviour
{
    public GameObject uiList;
    public GameObject uiItem;

    private void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }
    
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Warning)
        {
            GameObject go = Instantiate(uiItem, uiList.transform);
            go.GetComponentInChildren<Text>().text = logString + "\n--------------------------------------\n" + stackTrace;
            go.GetComponent<Image>().color = new Color(1f, .8f, 0f);
            return;
        }

        if( type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            GameObject go = Instantiate(uiItem, uiList.transform);
            go.GetComponentInChildren<Text>().text = logString + "\n--------------------------------------\n" + stackTrace;
            go.GetComponent<Image>().color = new Color(.8f, 0f, 0f);
            return;
        }

        if(type == LogType.Log)
        {
            GameObject go = Instantiate(uiItem, uiList.transform);
            // Plain log entries are resized to 1000 by 80 and show only the message, while
            // warnings and errors keep the template size and include the stack trace.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 80f);
            go.GetComponentInChildren<Text>().text = logString;
            go.GetComponent<Image>().color = new Color(.1f, .1f, .1f);

            return;
        }
    }

    public void Show()
    {
        // Show and Hide move by the same 1080 offset, so they must be called alternately for the
        // panel to return to where it started.
        GetComponent<RectTransform>().anchoredPosition += 1080f * Vector2.up;
    }

    public void Hide()
    {
        GetComponent<RectTransform>().anchoredPosition -= 1080f * Vector2.up;
    }
}
