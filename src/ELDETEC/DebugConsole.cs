/*
 * Shows short-lived text lines in an on-screen box in debug builds. Write stores each string as a
 * dictionary key with a frame countdown and a rising order id. Update decrements each countdown
 * once per frame, drops entries that fall below zero and rebuilds the text in write order, and
 * OnGUI draws it. Writing an existing string again resets its countdown and moves it to the end.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ELDETEC
{
	public struct DebugConsoleItem
	{
		public DebugConsoleItem(int life_, int id_)
		{
			life = life_;
			id = id_;
		}

		public int life;
		public int id;
	}

	public class DebugConsole : SingletonMonoBehaviour<DebugConsole>
	{
		public const int cLifeTime = 180;
		private int id = 0;
		public bool show = true;
		public int x = 5;
		public int y = 5;
		public int width = 200;
		public int height = 100;
		private Dictionary<string, DebugConsoleItem> dict = new Dictionary<string, DebugConsoleItem>();
		private System.Text.StringBuilder text = new System.Text.StringBuilder();

		protected override void Awake()
		{
			base.Awake();
		}

		private void Update()
		{
			if (UnityEngine.Debug.isDebugBuild == false)
			{
				return;
			}
			if (!show)
			{
				return;
			}

			text.Length = 0;
			text.Capacity = 0;

			List<string> remove_keys = new List<string>();
			List<string> keys = new List<string>(dict.Keys);

			keys.Sort(delegate(string key1, string key2)
			{
				return dict[key1].id - dict[key2].id;
			});

			foreach (var key in keys)
			{
				// The struct entry is replaced whole; an item written with 180 shows for 180
				// updates, and the 181st takes it to -1 and removes it.
				dict[key] = new DebugConsoleItem(dict[key].life - 1, dict[key].id);
				if (dict[key].life < 0)
				{
					remove_keys.Add(key);
				}
				else
				{
					text.Append(key);
					text.Append("\n");
				}
			}

			foreach (var remove_key in remove_keys)
			{
				dict.Remove(remove_key);
			}
		}

		public void OnGUI()
		{
			if (UnityEngine.Debug.isDebugBuild == false)
			{
				return;
			}
			if (!show)
			{
				return;
			}

			GUI.Box(new Rect(x, y, width, height), string.Empty);
			GUI.Label(new Rect(x + 5, y + 5, width - 10, height - 10), text.ToString());
		}

		public void Write(string str)
		{
			dict[str] = new DebugConsoleItem(cLifeTime, id++);
		}

		public void Write(string str, int life_time)
		{
			dict[str] = new DebugConsoleItem(life_time, id++);
		}

		public void Dump()
		{
		}
	}
}
