/*
 * Holds a word's display text and its letter tiles in the order they were added; isWord matches
 * ignoring case, and GetTransforms returns the list itself.
 */
using UnityEngine;
using System.Collections;

public class WB2AnswerWordData
{
	string word;
	System.Collections.ArrayList transforms;
	
	public WB2AnswerWordData (string word)
	{
		this.word = word;
		transforms = new System.Collections.ArrayList();
	}
	
	public bool isWord (string word)
	{
		return string.Equals(this.word,word,System.StringComparison.OrdinalIgnoreCase);
	}
	
	public void AddLetterTransform(RectTransform transform)
	{
		transforms.Add(transform);
	}
	
	public System.Collections.ArrayList GetTransforms()
	{
		return transforms;
	}
}
