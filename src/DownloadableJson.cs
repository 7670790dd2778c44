/*
 * Wraps a caller-built UnityWebRequest. When LoadAsync runs as a coroutine, it sends the request,
 * polls once per frame and parses the response text into TJsonType with JsonUtility. Each State
 * assignment raises the callbacks defined in GenericDownloadable. The request is disposed on every
 * exit path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadableJson<TJsonType> : GenericDownloadable<DownloadableJson<TJsonType>>
{
    private readonly UnityWebRequest _request;

    public DownloadableJson(UnityWebRequest request)
    {
        _request = request;
    }

    public TJsonType Json { get; private set; }

    public override IEnumerator LoadAsync()
    {
        _request.SendWebRequest();

        State = DownloadableState.INIT;

        // A 404 response code ends the wait early, and the 404 check below then reports FAILED.
        while (!_request.isDone && _request.responseCode != 404)
        {
            State = DownloadableState.LOADING;
            yield return null;
        }

        if (!string.IsNullOrEmpty(_request.error) && _request.responseCode != 404)
        {
            Debug.Log(_request.error);
            State = DownloadableState.FAILED;
            _request.Dispose();
            yield break;
        }

        if (_request.responseCode == 404)
        {
            Debug.LogError("Json not found by this URL");
            State = DownloadableState.FAILED;
            _request.Dispose();
            yield break;
        }

        string json = _request.downloadHandler.text;

        // Json stays at its default until this point, so it is only meaningful once State is
        // SUCCESS.
        Json = JsonUtility.FromJson<TJsonType>(json);
        State = DownloadableState.SUCCESS;

        _request.Dispose();
    }
}
