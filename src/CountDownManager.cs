/*
 * Counts a time down on a UI text each frame once InitNew arms it, showing whole seconds
 * truncated, then hides the text and stops when it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountDownManager : MonoBehaviour
{
	[SerializeField]
	private Text txtTime;

	bool isRun;
	float timer;

	public void InitNew(float _time)
	{
		timer = _time;
		isRun = true;
	}

	void Update()
	{
		if (isRun == false)
			return;
		
		if (timer > 0)
		{
			timer -= Time.deltaTime;
			ShowTime();
		}
		else
		{
			Stop();
		}
	}

	public void Show()
	{
		txtTime.gameObject.SetActive(true);
	}

	void ShowTime()
	{
		int seconds = (int)timer;
		txtTime.text = seconds.ToString();
	}

	public void Stop()
	{
		isRun = false;
		txtTime.gameObject.SetActive(false);
	}
}
