using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomBoardGenerator
{
    /// <summary>
    /// Builds one level per requested board size; returns early with the boards made so far when a
    /// size has no word combination.
    /// </summary>
    public static List<LevelData> GenerateRandomBoards(string[] availableBoardWords, List<int> boardsToGenerate)
    {
        List<LevelData> boards = new List<LevelData>();
        Dictionary<int, List<string>> wordSizeMap = new Dictionary<int, List<string>>();
        int maxLength = 0;

        // Create a word size map to apply a sensible solution 
        foreach (string word in availableBoardWords)
        {
            if (word.Length > maxLength)
                maxLength = word.Length;

            List<string> wordsForLength;
            if (!wordSizeMap.ContainsKey(word.Length))
            {
                wordsForLength = new List<string>();
                // Buckets words by length so combinations can be found by length counts alone.
                wordSizeMap[word.Length] = wordsForLength;
            }
            else
            {
                wordsForLength = wordSizeMap[word.Length];
            }

            wordsForLength.Add(word);
        }

        System.Random random = new System.Random();

        // Generate random boards based on input values
        foreach (int boardSize in boardsToGenerate)
        {
            // A board of size n needs exactly n*n letters, e.g. size 4 needs 16.
            int targetCharacterCount = boardSize * boardSize;
            List<string> sourceWords = new List<string>();

            // Get count for each word length to determine possible solutions
            int[] wordSizePool = new int[maxLength + 1];
            for (int i = 0; i <= maxLength; i++)
            {
                wordSizePool[i] = 0;
                if (wordSizeMap.ContainsKey(i))
                    wordSizePool[i] = wordSizeMap[i].Count;
            }

            // First find me possible combination solutions, combination holds a list of world sizes
            List<List<int>> solutions = GenerateBoardSolutions(wordSizePool, targetCharacterCount);
            if (solutions.Count > 0)
            {
                // Randomly pick one of the possible solutions
                int solutionIndex = random.Next() % solutions.Count;

                List<int> wordSizes = solutions[solutionIndex];

                // Get all the words with a random word with the length 
                foreach (int size in wordSizes)
                {
                    string word = NextRandomWordWithSize(wordSizeMap, size, random);
                    sourceWords.Add(word);
                }
            }
            else
            {
                // Stops all further sizes, not just this one.
                return boards;
            }

            // Randomize the listing
            sourceWords = RandomizeList(sourceWords, random);

            // Generate board, the word order of solvable sets in the array is the swipe order. The solvable ordering
            // has been generated within the board constructor itself
            string generatedBoard = BoardGenerator.generate(boardSize, sourceWords.ToArray());

            LevelData levelData = new LevelData();
            levelData.board = generatedBoard;
            // Words drawn here are removed from the map, so later boards in the same call never
            // reuse them.
            levelData.words = sourceWords.ToArray();
            levelData.completed = false;
            levelData.locked = false;

            boards.Add(levelData);
        }

        return boards;
    }

    /// <summary>
    /// Empties the passed list while building the shuffled one.
    /// </summary>
    private static List<string> RandomizeList(List<string> list, System.Random random)
    {
        List<string> randomizedList = new List<string>();

        while (list.Count > 0)
        {
            int index = random.Next() % list.Count;
            randomizedList.Add(list[index]);
            list.RemoveAt(index);
        }

        return randomizedList;
    }

    /// <summary>
    /// Requires at least one word of the size; the chosen word is removed from the map.
    /// </summary>
    private static string NextRandomWordWithSize(Dictionary<int, List<string>> wordSizeMap, int size, System.Random rand)
    {
        List<string> words = wordSizeMap[size];
        int index = rand.Next() % words.Count;
        string word = words[index];
        words.RemoveAt(index);

        return word;
    }

    /// <summary>
    /// Picks uniformly among words whose length equals maxLength or is below maxLength-1, and
    /// removes it; null when none qualify.
    /// </summary>
    private static string NextRandomWord(Dictionary<int, List<string>> wordSizeMap, int maxLength, System.Random rand)
    {
        int count = 0;
        List<List<string>> validWords = new List<List<string>>();
        foreach (int size in wordSizeMap.Keys)
        {
            if (size == maxLength || size < maxLength - 1)
            {
                count += wordSizeMap[size].Count;
                validWords.Add(wordSizeMap[size]);
            }
        }

        if (count > 0)
        {
            int index = 0;
            int randomVal = rand.Next() % count;
            List<string> list = validWords[index];
            while (randomVal > list.Count - 1)
            {
                randomVal -= list.Count;
                index++;
                list = validWords[index];
            }

            string word = list[randomVal];

            // Remove word from source
            wordSizeMap[word.Length].Remove(word);
            return word;
        }

        return null;
    }

    /// <summary>
    /// Enumerates every multiset of word lengths, limited by available counts, that sums to the
    /// target.
    /// </summary>
    public static List<List<int>> GenerateBoardSolutions(int[] wordSizePool, int targetCharacterCount)
    {
        List<List<int>> solutionList = new List<List<int>>();
        List<int> solution = new List<int>();
        GenerateBoardSolutions(wordSizePool, wordSizePool.Length - 1, targetCharacterCount, solution, solutionList);
        return solutionList;
    }

    /// <summary>
    /// Lengths are tried only from wordSize downward so each combination appears once, e.g. target
    /// 5 gives [3,2] but not [2,3].
    /// </summary>
    private static void GenerateBoardSolutions(int[] wordSizePool, int wordSize, int targetCharacterCount, List<int> currentSolution, List<List<int>> solutionList)
    {
        if (targetCharacterCount == 0)
        {
            solutionList.Add(currentSolution);
            return;
        }

        for (int i = wordSize; i > 0; i--)
        {
            if (targetCharacterCount - i < 0)
                continue;

            int wordsAvailable = wordSizePool[i];

            // Exit early if we do not have any words for the target size
            if (wordsAvailable <= 0)
                continue;

            // Cmnpute new word pool and decrement the available words by one
            int[] newWordSizePool = new int[wordSizePool.Length];
            // Each branch gets its own pool copy so sibling branches still see the original
            // counts.
            wordSizePool.CopyTo(newWordSizePool, 0);
            newWordSizePool[i]--;

            // Compute new solution for this branch
            List<int> newCurrentSolution = new List<int>(currentSolution);
            newCurrentSolution.Add(i);

            GenerateBoardSolutions(newWordSizePool, i, targetCharacterCount - i, newCurrentSolution, solutionList);
        }
    }
}
