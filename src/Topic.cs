/*
 * Wraps a TopicData asset and builds one combined list of its normal and rare words. Completed
 * words are kept in a save object that Load and Save turn to and from JSON.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;


public class Topic
{
	private TopicData data;
	private List<string>	allTopicWords;

	[System.Serializable]
	public class TopicSaveData 
	{
		public List<string> completedWords = new List<string>();
	}

	TopicSaveData topicSaveData = new TopicSaveData();

	public Topic( TopicData _topicData )
	{
		data			= _topicData;
		allTopicWords			= data.TopicWords.Concat(data.RareTopicWords).ToList();

		allTopicWords.Sort( (a, b) => a.Length.CompareTo(b.Length) );
	
		// The final order is by length, then alphabetical within each length, so "cat" comes
		// before "owl" and "owl" before "hoot".
		var sortedWords = allTopicWords.OrderBy(a => a.Length).ThenBy(a=>a);
		allTopicWords = sortedWords.ToList();
	}

	#region Properties
	
	public string TopicName
	{
		get { return data.TopicName; }
	}

	public List<string> AllTopicWords
	{
		get { return allTopicWords; }
	}

	public List<string>	TopicWords
	{
		get { return data.TopicWords; }
	}

	public List<string>	RareTopicWords
	{
		get { return data.RareTopicWords; }
	}

	public List<LevelData> Levels
	{
		get { return data.Levels; }
	}

	public Texture2D TopicBackground
	{
		get { return data.LevelBackground; }
	}

	public AudioClip TopicAmbience
	{
		get { return data.TopicAmbience; }
	}

	public List<string> CompletedTopicWords
	{
		get { return topicSaveData.completedWords; }
		set { topicSaveData.completedWords = value; }
	}

	public bool AreAllTopicWordsComplete
	{
		get {
			// Compares counts only, not which words, and leaves rare words out of the total.
			return topicSaveData.completedWords.Count >= data.TopicWords.Count;
		}
	}

	#endregion
	
	public void Load( string saveData )
	{
		topicSaveData = JsonConvert.DeserializeObject<TopicSaveData>(saveData);
	}

	public string Save()
	{
		return JsonConvert.SerializeObject(topicSaveData);
	}
}
