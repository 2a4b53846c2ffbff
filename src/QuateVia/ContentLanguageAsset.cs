using System;
using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// One language in which content can be given to an immigrant player.
	/// </summary>
	[Serializable]
	public class ContentLanguage
	{
		public string languageName;
		public string languageCode;
		public Sprite languageIcon;
	}

	/// <summary>
	/// The list of content languages, loaded from the resource "ContentLanguages".
	/// </summary>
	public class ContentLanguageAsset : ScriptableObject
	{
		public ContentLanguage[] languages;
	}
}
