/*
 * Shows the number of frames rendered in the last second as outlined text on screen.
 */
using UnityEngine;

namespace Shell
{
/*
说　　明：通过GUI方式显示游戏帧率
使用说明：把此脚本绑定到任意GameObject上
*/
	public class FpsMB : MonoBehaviour
	{
		int _fps;
		float _beginTime;
		int _beginFrame;
		void Start()
		{
			_beginTime = Time.unscaledTime;
			_beginFrame = Time.frameCount;
		}
		
		void Update()
		{
			// Counts frames over each unscaled second, so a timeScale of 0 does not freeze the
			// reading; the first second shows 0.
			if(Time.unscaledTime >= _beginTime + 1)
			{
				_fps = Time.frameCount - _beginFrame;
				_beginTime = Time.unscaledTime;
				_beginFrame = Time.frameCount;
			}
		}
		
		void OnGUI()
		{
			DrawOutlineText(new Rect(10,50,100,30),"fps:" + _fps);
		}

		/// <summary>
		/// Draws the text in black one pixel up, down, left and right, then in white at the
		/// original spot, which gives an outline.
		/// </summary>
		void DrawOutlineText(Rect rc,string txt)
		{
			Color fColor = Color.white;
			Color oColor = Color.black;
			float oSize = 1.0f;
			
			GUI.color = oColor;
			rc.y -= oSize;
			GUI.Label(rc, txt);
			rc.y += oSize *2;
			GUI.Label(rc, txt);
			rc.y -= oSize;
			rc.x -= oSize;
			GUI.Label(rc, txt);
			rc.x += oSize *2;
			GUI.Label(rc, txt);
			rc.x -= oSize;
			
			GUI.color = fColor;
			GUI.Label(rc, txt);
		}
	}
}
