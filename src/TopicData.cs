/*
 * Holds a topic's name, background, ambience and level list as an asset, and on enable loads its
 * word lists from a text file in Resources named after the topic. The file's first line holds the
 * rare words and its second the normal words, each comma-separated. Both lists are lowercased with
 * whitespace removed, cleared of blanks and duplicates, and sorted.
 */
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using System.Text.RegularExpressions;


[CreateAssetMenu(fileName = "Topic_00", menuName = "Owls and Vowels/TopicData", order = 1)]
public class TopicData : ScriptableObject {

	public const string TOPIC_DATA_PATH = "TopicData/";

	[SerializeField] [Tooltip( "The topic name must match the corresponding <topic>.txt file located in \"Resources/TopicData/\"" )]
	string							topicName;
	[SerializeField] Texture2D		levelBackground;
	/// <summary>
	/// These lists are not serialized, so they exist only after OnEnable has filled them.
	/// </summary>
	List<string>					rareTopicWords;
	List<string>					topicWords;

	[SerializeField] [Space(10)]
	List<LevelData>					levels;

	[Header("Sounds")]
	[SerializeField] AudioClip	topicAmbience;

	/* ---------------------------------- */
	// Properties
	/* ---------------------------------- */
	
	public string TopicName
	{
		get { return topicName; }
	}

	public List<string>	RareTopicWords
	{
		get { return rareTopicWords; }
	}
	
	public List<string>	TopicWords
	{
		get { return topicWords; }
	}

	public List<LevelData> Levels
	{
		get { return levels; }
	}

	public Texture2D LevelBackground
	{
		get { return levelBackground; }
	}

	public AudioClip TopicAmbience
	{
		get { return topicAmbience; }
	}
	
	/* ---------------------------------- */
	// Topic Data
	/* ---------------------------------- */

	public void OnEnable()
	{
		// The path is TOPIC_DATA_PATH plus the topic name, so a topic named "birds" reads
		// "TopicData/birds" from a Resources folder. A missing file leaves both lists empty
		// instead of null.
		var topicData = (TextAsset)Resources.Load( TOPIC_DATA_PATH + topicName );

		if ( topicData == null || topicData.text == null )
		{
			topicWords		= new List<string>();
			rareTopicWords	= new List<string>();
		}
		else
		{
			ProcessWordSource( topicData.text );
		}
	}

	private void ProcessWordSource( string data )
	{
		var lines 					= data.Split('\n');
		var rareTopicWordsArray		= lines[0].Split(',');
		// A file with only one line throws here, since the second line is required.
		var topicWordsArray			= lines[1].Split(',');

		rareTopicWords	= new List<string>(rareTopicWordsArray);
		topicWords		= new List<string>(topicWordsArray);

		// Remove any non-unique rare words
		var uniqueRareWords = new List<string>();

		foreach ( var word in rareTopicWords )
		{
			// Remove whitespace characters
			var wordWithNoSpaces = Regex.Replace(word, @"\t|\n|\r|\s", string.Empty);
			wordWithNoSpaces = wordWithNoSpaces.ToLower();

			if ( !string.IsNullOrEmpty(wordWithNoSpaces) )
			{
				if ( !uniqueRareWords.Contains(wordWithNoSpaces) )
				{
					uniqueRareWords.Add(wordWithNoSpaces);
				}
			}
		}

		rareTopicWords = uniqueRareWords;
		rareTopicWords.Sort();

		// Remove any non-unique normal words
		var uniqueNormalWords = new List<string>();

		foreach ( var word in topicWords )
		{
			// Remove whitespace characters
			var wordWithNoSpaces = Regex.Replace(word, @"\t|\n|\r|\s", string.Empty);
			wordWithNoSpaces = wordWithNoSpaces.ToLower();

			if ( !string.IsNullOrEmpty(wordWithNoSpaces) )
			{
				if ( !uniqueNormalWords.Contains(wordWithNoSpaces) )
				{
					uniqueNormalWords.Add(wordWithNoSpaces);
				}
			}
		}

		topicWords = uniqueNormalWords;
		topicWords.Sort();
	}
}
