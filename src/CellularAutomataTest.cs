/*
 * Drives a cellular automaton on a grid and shows each cell as a coloured sprite. Start seeds
 * Unity's random generator, builds the automaton from the "automata.config" node and reads the
 * "automata.runs" node. It then creates one sprite per cell and starts a coroutine. The coroutine
 * plays runs "1", "2", ... in order, each for its configured number of iterations, and repaints
 * every sprite after each simulation step. The space key toggles a pause flag that the coroutine
 * polls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Apocalypse.CellularAutomata;
using UnityEngine;

public class CellularAutomataTest : MonoBehaviour
{
	#region Fields

	private List<Rule> rules;

	public SpriteRenderer cellPrefab;
	public float updateInterval = 1f;
	public string configFileName = "Generator";
	public int sizeX = 50;
	public int sizeY = 50;
	public int seed;

	private CellularAutomata automata;
	private SpriteRenderer[,] graph;
	private Dictionary<int, Color> colors;
	/// <summary>
	/// Parent node whose children, named by consecutive numbers from "1", are the runs.
	/// </summary>
	private ConfigEntity runs;
	private ConfigEntity run;
	/// <summary>
	/// Name of the next run child to load; advanced only when that child exists.
	/// </summary>
	private int nextRun = 1;

	private int iterations;

	private bool paused = false;

	#endregion Fields

	#region Private Methods

	private void Start()
	{
		// Maps cell values to colours; a cell value with no entry here makes the colour lookups
		// throw.
		colors = new Dictionary<int, Color>
		{
			{ 0, Color.black },
			{ 1, Color.green },
			{ 2, Color.white },
			{ 3, Color.grey },
			{ 4, Color.red },
		};

		// A zero seed means "pick one": the clock ticks reduced modulo int.MaxValue always fit in
		// an int, and the seed is logged so a map can be reproduced.
		if (seed == 0)
		{
			seed = Convert.ToInt32(DateTime.Now.Ticks % int.MaxValue);
		}
		Debug.Log("Seed: " + seed);
		UnityEngine.Random.seed = seed;

		ConfigEntity config = ConfigParser.GetInstance(configFileName).GetConfig("automata.config");
		automata = new CellularAutomata(sizeX, sizeY, config);

		runs = ConfigParser.GetInstance(configFileName).GetConfig("automata.runs");

		// Must run after the automaton exists, because the grid size and initial colours come from
		// it.
		CreateMap();
		StartCoroutine(AutomataCoroutine());
	}

	private void CreateMap()
	{
		graph = new SpriteRenderer[automata.SizeX, automata.SizeY];
		for (int i = 0, iLen = automata.SizeX; i < iLen; ++i)
		{
			for (int j = 0, jLen = automata.SizeY; j < jLen; ++j)
			{
				graph[i, j] = Instantiate(cellPrefab, new Vector3(i, j, 0), Quaternion.identity) as SpriteRenderer;
				graph[i, j].color = colors[automata.Map[i, j]];
			}
		}
	}

	private void UpdateMap()
	{
		for (int i = 0, iLen = automata.SizeX; i < iLen; ++i)
		{
			for (int j = 0, jLen = automata.SizeY; j < jLen; ++j)
			{
				graph[i, j].color = colors[automata.Map[i, j]];
			}
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			paused = !paused;
		}
	}

	private IEnumerator AutomataCoroutine()
	{
		// If child "1" is missing, iterations stays 0, the loop body does nothing and the next
		// check breaks out.
		StartNextRun();
		while (true)
		{
			for (int i = 0; i < iterations; i++)
			{
				// A paused step waits until unpaused, so it uses up none of the run's iterations.
				yield return new WaitForSeconds(updateInterval);
				while (paused)
				{
					yield return null;
				}
				automata.Simulate(run, false, 1);
				UpdateMap();
			}
			if (!StartNextRun())
			{
				break;
			}
		}
	}

	private bool StartNextRun()
	{
		// Runs end at the first missing number: with children "1", "2" and "4", run "4" is never
		// played.
		if (!runs.HasChild(nextRun.ToString()))
		{
			return false;
		}

		run = runs.GetChild(nextRun.ToString());
		// The run's "iterations" value must parse as an int, or int.Parse throws.
		iterations = int.Parse(run.GetValue("iterations"));
		++nextRun;

		return true;
	}

	#endregion Private Methods
}
