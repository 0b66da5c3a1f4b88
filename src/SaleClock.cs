using System;
using UnityEngine;
using UnityEngine.UI;

public class SaleClock : MonoBehaviour
{
    public Image background;

    private int stamp;
    private int saleleft;

    [SerializeField]
    private Text text;

    public bool showSaleMsg;

    [SerializeField]
    private Text saleMessage;

    void Start()
    {

    }

    void Update()
    {
        if (saleleft > 0)
        {
            // GetTimeStamp appears to be in milliseconds, hence the division by 1000. Example:
            // saleleft 7200 after 3,661,000 ms gives 3539 s, shown as 00:58:59.
            var seconds = saleleft - (SharedData.GetTimeStamp() - stamp) / 1000;
            if (seconds > 0)
            {
                // The hours value is not wrapped at 24, so 90000 s is shown as 25:00:00.
                text.text = string.Format("{0:00}:{1:00}:{2:00}", (seconds / 60 / 60), ((seconds / 60) % 60), seconds % 60);
            }
            else
            {
                text.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
            }
        }
    }

    public void Init(string salemsg, int secondsSaleLeft, int timeStamp)
    {
        this.stamp = timeStamp;
        this.saleleft = secondsSaleLeft;
        if (!string.IsNullOrEmpty(salemsg) && showSaleMsg)
        {
            // This turns escaped "\n" sequences in the message into real line breaks.
            salemsg = salemsg.Replace("\\n", "\n");
            saleMessage.text = salemsg;
            Debug.Log("msg " + salemsg);
        }
    }
}
