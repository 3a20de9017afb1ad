/*
 * Runs a GET on rootURL plus a query as a coroutine and reports the outcome through a shared
 * wwwData: done, error and text, with text set to "Error" on failure.
 */
using UnityEngine;
using System.Collections;

public class wwwData
{
	public static string rootURL = "http://apps.example/beanboy/php/";
	public static int maxTimeout = 30;

	public bool done;
	public string text = string.Empty;
	public int nextState = -100;
	public bool error;
	public bool exitFast;

	public void Done(bool e)
	{
		done = true;
		error = e;
		if (e) {
			text = "Error";
		}
	}

	public static IEnumerator www_worker(string query, wwwData data)
	{
		data.error = false;
		string url = rootURL + query;

		WWW worker = new WWW(url);
		float time = Time.realtimeSinceStartup;
		data.exitFast = false;

		// Checks once per frame and stops on completion, after maxTimeout seconds of real time, or
		// as soon as a caller sets exitFast.
		while (!worker.isDone && Time.realtimeSinceStartup-time < maxTimeout && !data.exitFast) {
			yield return null;
		}

		// Connection timed out
		if (!worker.isDone) {
			worker.Dispose();
			worker = null;
			data.exitFast = true;
			data.Done(true);
			data.error = true;
			yield break;
		}

		// Connection complete
		if (worker.error != null) {
			data.exitFast = true;
			data.error = true;
			data.Done(true);
		} else {
			data.text = worker.text;
			data.Done(false);
			// A reply of exactly "Error" is also flagged as an error.
			if (data.text == "Error") {
				data.error = true;
			}
			data.exitFast = true;
		}
		worker.Dispose();

		yield break;
	}
}
