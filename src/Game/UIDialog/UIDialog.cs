/*
 * A singleton dialog box that types queued texts one character at a time. Other code appends
 * DialogText entries through OnWriteText. A state machine, updated each frame, goes from idle to
 * show (animating in), then writes and waits to read for each entry, and finally hides and returns
 * to idle. Texts are looked up by id in the "dialogs" XML resource, in the system language with
 * English as fallback, and pre-wrapped at spaces to the box width. While typing, the portrait
 * cycles through the entry's sprites, and the top line is dropped when the text grows past the box
 * height.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.UIDialog.xml;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.UIDialog
{
	public class UIDialog : SingleTemp<UIDialog>
	{
		public float timeOutputChar = 0.2f;
		private static readonly float OFFSET_TEXT_HEIGHT = 10f;
		private Texts texts;
		private Image img;
		private Text txt;
		private Animator anim;
		private LinkedList<DialogText> txts;
		private States state;

		/// <summary>
		/// StShow treats the animator's base layer reaching "Dialog_wait" as fully shown.
		/// </summary>
		private bool isDialogAnimShow
		{
			get
			{
				return this.anim.GetCurrentAnimatorStateInfo(0).IsName("Dialog_wait");
			}
		}

		private bool isDialogAnimHide
		{
			get
			{
				return this.anim.GetCurrentAnimatorStateInfo(0).IsName("Dialog_out");
			}
		}

		/// <summary>
		/// A null queue means the dialog is idle, and StIdle starts playback when this creates one;
		/// entries added during playback go to the end of the current queue.
		/// </summary>
		public void OnWriteText(DialogText[] dialogs)
		{
			if (this.txts == null)
			{
				this.txts = new LinkedList<DialogText>(dialogs);
			}
			else
			{
				DialogText[] array = dialogs;
				for (int i = 0; i < array.Length; i++)
				{
					DialogText value = array[i];
					this.txts.AddLast(value);
				}
			}
		}

		public void Start()
		{
			Transform transform = base.transform.Find("dialogbox");
			this.anim = transform.GetComponent<Animator>();
			this.img = transform.Find("facebox").GetComponent<Image>();
			this.txt = transform.Find("textbox").GetComponent<Text>();
			// The dialog strings are deserialized once at start from a TextAsset in Resources, and
			// the state machine is created only after that, so every state can use texts.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(Texts));
			TextAsset textAsset = Resources.Load<TextAsset>("dialogs");
			TextReader textReader = new StringReader(textAsset.text);
			this.texts = (xmlSerializer.Deserialize(textReader) as Texts);
			this.state = new States(this.StIdle, true);
		}

		public void Update()
		{
			if (this.state)
			{
				this.state.Update();
			}
		}

		private Texts CreateNullDialogsXml()
		{
			return new Texts
			{
				dialogs = new List<Dialog>
				{
					new Dialog
					{
						id = DialogIDs.empty,
						langs = new List<Lang>
						{
							new Lang
							{
								lang = SystemLanguage.English,
								txt = "Hot Guns !"
							}
						}
					}
				}
			};
		}

		private string Find(DialogIDs id)
		{
			// The lookup takes the first dialog with a matching id, then its entry for
			// Application.systemLanguage, else its English entry; it returns null only when no
			// dialog has that id.
			Dialog dialog = this.texts.dialogs.Find((Dialog x) => x.id == id);
			if (dialog != null)
			{
				Lang lang = dialog.langs.Find((Lang y) => y.lang == Application.systemLanguage);
				if (lang != null)
				{
					return lang.txt;
				}
				return dialog.langs.Find((Lang y) => y.lang == SystemLanguage.English).txt;
			}
			else
				return null;
		}

		/// <summary>
		/// Rebuilds the text one character at a time. Whenever the prefix, minus a scaled margin,
		/// is wider than the box and the current line contains a space, a newline is inserted after
		/// the last space, so words are wrapped before typing starts.
		/// </summary>
		private LinkedList<char> GetCharsFromTxt(TextGenerator tg, string findText)
		{
			string text = string.Empty;
			char[] array = findText.ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				char value = array[i];
				text += value;
				Vector2 size = this.txt.rectTransform.rect.size;
				TextGenerationSettings generationSettings = this.txt.GetGenerationSettings(size);
				// The box size is multiplied by the same scaleFactor used by the generator
				// settings, so both widths are compared at one scale.
				size *= generationSettings.scaleFactor;
				if (tg.GetPreferredWidth(text, generationSettings) - (int)(UIDialog.OFFSET_TEXT_HEIGHT * generationSettings.scaleFactor) > size.x && text.LastIndexOf(' ') > text.LastIndexOf('\n'))
				{
					text = text.Insert(text.LastIndexOf(' ') + 1, "\n");
				}
			}
			return new LinkedList<char>(text.ToCharArray());
		}

		protected IEnumerator<bool> StIdle()
		{
			this.txt.text = string.Empty;
			this.img.gameObject.SetActive(false);
			while (true)
			{
				if (this.txts != null)
				{
					this.state.SetState(this.StShow);
					break;
				}
				else
					yield return true;
			}
			yield break;
		}

		protected IEnumerator<bool> StShow()
		{
			this.anim.SetBool("show", true);
			do
			{
				yield return true;
			}
			while (!this.isDialogAnimShow);
			// Typing starts only after the show animation reaches its waiting state, and the
			// portrait appears at that point.
			this.state.SetState(this.StWriteTxt);
			this.img.gameObject.SetActive(true);
			yield break;
		}

		protected IEnumerator<bool> StHide()
		{
			this.anim.SetBool("show", false);
			do
			{
				yield return true;
			}
			while (!this.isDialogAnimHide);
			this.state.SetState(this.StIdle);
			yield break;
		}

		protected IEnumerator<bool> StWriteTxt()
		{
			TextGenerator tg = new TextGenerator();
			// Each entry leaves the queue before it is shown, and StWaitToRead uses the remaining
			// count to decide whether to continue.
			DialogText current = this.txts.First.Value;
			this.txts.RemoveFirst();
			string text = this.Find(current.txtID);
			if (text == null)
			{
				// An unknown id types nothing; the dialog only waits half a second before moving
				// on.
				this.state.SetStorage("time", 0.5f);
				this.state.SetState(this.StWaitToRead);
				yield break;
			}
			LinkedList<char> chars = this.GetCharsFromTxt(tg, text);
			bool isTryDeleteLine = false;
			this.txt.text = string.Empty;
			this.img.sprite = current.img;
			// The first character waits an extra 0.25 s; after that one character appears every
			// timeOutputChar seconds, but never more than one per frame.
			float time = this.timeOutputChar + Time.time + 0.25f;
			this.state.SetState(this.StIdle);
			while (true)
			{
				if (Time.time > time)
				{
					time = this.timeOutputChar + Time.time;
					// A newline that made the text too tall is handled on the next tick: the first
					// line, including its '\n', is removed before the next character is added,
					// scrolling the text up.
					if (isTryDeleteLine)
					{
						isTryDeleteLine = false;
						this.txt.text = this.txt.text.Remove(0, this.txt.text.IndexOf('\n') + 1);
					}
					char c = chars.First.Value;
					chars.RemoveFirst();
					// Each typed character advances the portrait animation through currentImg.
					this.img.sprite = current.currentImg;
					this.txt.text += c.ToString();
					Vector2 size = this.txt.rectTransform.rect.size;
					TextGenerationSettings generationSettings = this.txt.GetGenerationSettings(size);
					size *= generationSettings.scaleFactor;
					if (c == '\n')
					{
						// The height is checked only after a newline character is typed.
						isTryDeleteLine = (tg.GetPreferredHeight(this.txt.text, generationSettings) - (int)(UIDialog.OFFSET_TEXT_HEIGHT * generationSettings.scaleFactor) > size.y);
					}
				}
				if (chars.Count < 1)
				{
					this.state.SetStorage("time", current.waitTime);
					this.state.SetState(this.StWaitToRead);
					break;
				}
				yield return true;
			}
			// Once typing ends, the portrait returns to the entry's default sprite.
			this.img.sprite = current.img;
			yield break;
		}

		protected IEnumerator<bool> StWaitToRead()
		{
			// The wait length arrives through state storage under "time" (the entry's waitTime, or
			// 0.5 for a missing text) and is removed when read.
			float time = (float)this.state.GetStorageAndClean("time") + Time.time;
			do
			{
				yield return true;
			}
			while (Time.time < time);
			if (this.txts.Count < 1)
			{
				this.state.SetState(this.StHide);
				// Setting txts to null marks the dialog as idle again, so the next OnWriteText
				// starts a new queue.
				this.txts = null;
			}
			else
			{
				this.state.SetState(this.StWriteTxt);
			}
			yield break;
		}
	}
}
