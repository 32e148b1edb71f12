/*
 * Unit tests of Scores' tariff marks: totals after Recalculate, checks for entered marks, the
 * order in which NextDeduction offers slots, and clearing an entrant. Each test builds its own
 * Scores, using Marked when it needs one that is fully marked.
 */
using G_Judge;
using Xunit;

public class ScoresTests
{
	/// <summary>
	/// Sets the content and execution marks at their indexes, then puts the same skill mark in
	/// every slot from 0 to maxSkills - 1.
	/// </summary>
	private static Scores Marked(int content, int execution, int skill)
	{
		var scores = new Scores();
		scores.Tariffs[Scores.CnIndex] = content;
		scores.Tariffs[Scores.ExIndex] = execution;
		for (int i = 0; i < Scores.maxSkills; i++)
			scores.Tariffs[i] = skill;
		return scores;
	}

	[Fact]
	public void RecalculateTotalsTheWorkedExampleShowsZeroUnscoredAndNeverGoesBelowZero()
	{
		var scores = Marked(5, 4, 3);
		scores.Recalculate();
		Assert.Equal(8.3, scores.Totals[Scores.TotalIndex], 9);

		scores = new Scores();
		scores.Recalculate();
		Assert.Equal(0, scores.Totals[Scores.TotalIndex]);

		scores = Marked(0, 50, 30);
		scores.Recalculate();
		Assert.Equal(0, scores.Totals[Scores.TotalIndex]);
	}

	[Fact]
	public void AllAndAnyScoresEnteredCountTheSkillsAndBothMarks()
	{
		var scores = new Scores();
		Assert.False(scores.AnyScoresEntered());
		scores.Tariffs[Scores.ExIndex] = 2;
		Assert.True(scores.AnyScoresEntered());
		Assert.False(scores.AllScoresEntered());

		scores = Marked(5, 4, 3);
		Assert.True(scores.AllScoresEntered());
		// A value of -1 in the last skill slot counts as not entered, so AllScoresEntered turns
		// false again.
		scores.Tariffs[Scores.maxSkills - 1] = -1;
		Assert.False(scores.AllScoresEntered());
	}

	[Fact]
	public void NextDeductionOffersContentExecutionEachSkillThenContentAgain()
	{
		var scores = new Scores();
		var offered = new List<int>();
		// Marking each offered slot makes the next call move on. Nine steps match the nine
		// expected entries only when maxSkills is 6.
		for (int step = 0; step < Scores.maxSkills + 3; step++)
		{
			int next = scores.NextDeduction();
			offered.Add(next);
			scores.Tariffs[next] = 1;
		}
		Assert.Equal([Scores.CnIndex, Scores.ExIndex, 0, 1, 2, 3, 4, 5, Scores.CnIndex], offered);
	}

	[Fact]
	public void ClearEntrantLeavesNoMarks()
	{
		var scores = Marked(5, 4, 3);
		scores.GymnastName = "A Gymnast";
		scores.ClearEntrant();
		Assert.False(scores.AnyScoresEntered());
		Assert.Equal(" ", scores.GymnastName);
	}
}
