/*
 * On the first Update, starts one background thread that sends a GET request for a bundle file
 * with gzip turned off. That thread then polls the request about every millisecond, logging the
 * response's Downloaded and ContentLength values until it finishes. Quitting the application
 * aborts the thread.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Threading;

public class TestHttPRequest : MonoBehaviour
{

    public bool Started = false;

    System.Threading.Thread ClientSendReceiveThread;

    // Use this for initialization
    void Start()
    {

    }

    void DoTest()
    {
        int i = 9;
        Http.Request req = null;
        // With i = 9, the requested path ends in set.9_4x.bun.
        req = new Http.Request("GET", "http://downloads.example/tvmg/updates/latest_version/set." + i + "_4x.bun");
        req.acceptGzip = false;
        Debug.LogError("Sending request!!!");
        req.Send();
        while (!req.isDone)
        {
            Debug.LogError("Read:" + req.response.Downloaded + ":" + req.response.ContentLength);
            Thread.Sleep(1);
        }
        Debug.LogError("Done!!!");
    }

    // Update is called once per frame
    void Update()
    {

        // Started stops later frames from spawning another thread.
        if (!Started)
        {
            ClientSendReceiveThread = new Thread(new ThreadStart(delegate() { DoTest(); }));
            ClientSendReceiveThread.Start();
            Started = true;
        }
    }

    void OnApplicationQuit()
    {
        if (ClientSendReceiveThread != null)
        {
            Debug.LogError("Kill threads!!!");
            ClientSendReceiveThread.Abort();
        }
    }

}
