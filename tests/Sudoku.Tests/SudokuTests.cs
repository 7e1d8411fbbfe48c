/*
 * Tests the Sudoku game model directly through generation, setting, moving and erasing digits,
 * finishing, saving and opening, remember and recall, and the Test and Hint checks. Helpers read
 * state only through public methods. Read saves to a temporary file and parses lines of the form
 * "name;row;nine digits" into an [x, y] array, skipping lines with other names. Solution finds
 * each blank's answer by asking Test which digit it judges CORRECT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Sudoku.Tests
{
    public class SudokuTests
    {
        // Saves the game and reads back the nine lines of one name as [x, y].
        internal static byte[,] Read(Sudoku s, string name)
        {
            string file = Path.GetTempFileName();
            s.Save(file);
            byte[,] cells = new byte[9, 9];
            foreach (string line in File.ReadAllLines(file))
            {
                // Field 1 is the row and field 2 holds one digit per column. For example,
                // "given;3;005000000" sets cells[2, 3] to 5. Rows that never appear stay 0.
                string[] words = line.Split(';');
                if (words[0] == name)
                {
                    for (int x = 0; x < 9; x++)
                    {
                        cells[x, int.Parse(words[1])] = (byte)(words[2][x] - '0');
                    }
                }
            }
            // The temporary file from GetTempFileName is removed so that repeated reads leave
            // nothing behind.
            File.Delete(file);
            return cells;
        }

        static Sudoku NewGame()
        {
            Sudoku s = new Sudoku();
            s.Generate("Easy");
            return s;
        }

        static IEnumerable<Position> Cells()
        {
            // The row is the outer loop, so cells come in reading order. Blank(s) is therefore the
            // first blank in reading order and Blank(s, 1) the second.
            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    yield return new Position(x, y);
                }
            }
        }

        static Position Blank(Sudoku s, int skip = 0)
        {
            // First throws an InvalidOperationException if the game has no more than skip blanks.
            return Cells().Where(p => !s.IsGiven(p)).Skip(skip).First();
        }

        static Position Given(Sudoku s)
        {
            return Cells().First(p => s.IsGiven(p));
        }

        // The digit that Test judges correct at p.
        static byte Solution(Sudoku s, Position p)
        {
            // Tries 1 to 9 in order. On a given cell Test answers GIVEN for every digit, so First
            // throws there and this helper only suits blanks.
            return (byte)Enumerable.Range(1, 9).First(v => s.Test(p, (byte)v) == Grid.CORRECT);
        }

        [Fact]
        public void NewGame_GivensAgreeWithAValidSolution()
        {
            Sudoku s = new Sudoku();
            s.Generate("Improbable");
            byte[,] solution = Read(s, "solution");
            byte[,] given = Read(s, "given");

            for (int i = 0; i < 9; i++)
            {
                var row = Enumerable.Range(0, 9).Select(x => solution[x, i]);
                var column = Enumerable.Range(0, 9).Select(y => solution[i, y]);
                // i % 3 * 3 is the box's left column and i / 3 * 3 its top row, and k walks the 3
                // by 3 block. For example, i = 5 covers columns 6 to 8 and rows 3 to 5.
                var box = Enumerable.Range(0, 9).Select(k => solution[i % 3 * 3 + k % 3, i / 3 * 3 + k / 3]);
                // Sorting and comparing with 1 to 9 proves that each digit appears exactly once.
                Assert.Equal(Enumerable.Range(1, 9), row.Select(v => (int)v).OrderBy(v => v));
                Assert.Equal(Enumerable.Range(1, 9), column.Select(v => (int)v).OrderBy(v => v));
                Assert.Equal(Enumerable.Range(1, 9), box.Select(v => (int)v).OrderBy(v => v));
            }
            // Every given cell is either empty or equal to the solution.
            Assert.All(Cells(), p => Assert.True(given[p.x, p.y] == Grid.NONSET || given[p.x, p.y] == solution[p.x, p.y]));
            Assert.Contains(Cells(), p => s.IsGiven(p));
            Assert.Contains(Cells(), p => s.GetValue(p) == Grid.NONSET);
        }

        [Fact]
        public void PlaceDigit_FillsABlankButNotAGiven()
        {
            Sudoku s = NewGame();
            Position blank = Blank(s);
            Position given = Given(s);
            byte kept = s.GetValue(given);

            s.Set(blank, 5);
            // kept % 9 + 1 is always a different digit from 1 to 9, so 9 becomes 1 and 4 becomes
            // 5. Set must ignore it on a given.
            s.Set(given, (byte)(kept % 9 + 1));

            Assert.Equal(5, s.GetValue(blank));
            Assert.False(s.IsGiven(blank));
            Assert.Equal(kept, s.GetValue(given));
        }

        [Fact]
        public void MoveDigit_MovesAPlayersDigitCopiesAGivenAndKeepsOneDroppedOnItsCell()
        {
            Sudoku s = NewGame();
            Position from = Blank(s);
            Position to = Blank(s, 1);
            Position given = Given(s);

            s.Set(from, 7);
            // Moving a digit onto its own cell must not clear it.
            s.Move(from, from);
            Assert.Equal(7, s.GetValue(from));

            s.Move(from, to);
            Assert.Equal(Grid.NONSET, s.GetValue(from));
            Assert.Equal(7, s.GetValue(to));

            // Moving from a given copies its digit, and the source stays given.
            s.Move(given, from);
            Assert.Equal(s.GetValue(given), s.GetValue(from));
            Assert.True(s.IsGiven(given));
        }

        [Fact]
        public void Erase_ClearsAPlayersDigitButNotAGiven()
        {
            Sudoku s = NewGame();
            Position blank = Blank(s);
            Position given = Given(s);
            byte kept = s.GetValue(given);

            s.Set(blank, 3);
            s.Delete(blank);
            // Deleting a given must leave it unchanged.
            s.Delete(given);

            Assert.Equal(Grid.NONSET, s.GetValue(blank));
            Assert.Equal(kept, s.GetValue(given));
        }

        [Fact]
        public void Finish_ComesWhenEveryBlankHoldsTheSolution()
        {
            Sudoku s = NewGame();
            List<Position> blanks = Cells().Where(p => !s.IsGiven(p)).ToList();
            Position last = blanks.Last();
            // The answer is taken before any blank is filled, and the last blank is the final one
            // in reading order.
            byte answer = Solution(s, last);
            foreach (Position p in blanks)
            {
                s.Set(p, Solution(s, p));
            }

            // A single wrong digit among otherwise correct blanks must block the finish.
            s.Set(last, (byte)(answer % 9 + 1));
            Assert.False(s.CheckForFinish());

            s.Set(last, answer);
            Assert.True(s.CheckForFinish());
        }

        [Fact]
        public void Save_Writes27LinesOfNameRowAndNineDigits()
        {
            Sudoku s = NewGame();
            Position blank = Blank(s);
            s.Set(blank, 4);
            string file = Path.GetTempFileName();

            s.Save(file);
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);

            string[] names = { "solution", "given", "playfield" };
            Assert.Equal(27, lines.Length);
            for (int i = 0; i < 27; i++)
            {
                Assert.Matches("^" + names[i / 9] + ";" + i % 9 + ";[0-9]{9}$", lines[i]);
            }
            Assert.Equal('4', lines[18 + blank.y].Split(';')[2][blank.x]);
        }

        [Fact]
        public void Open_RestoresASavedGameAndSkipsBadLines()
        {
            Sudoku saved = NewGame();
            saved.Set(Blank(saved), 8);
            string file = Path.GetTempFileName();
            saved.Save(file);
            // Three malformed lines follow: one has too few fields, one has an unknown name and
            // one has an extra field. Open must skip them and restore the rest.
            File.AppendAllText(file, "given;0\nnotes;0;999999999\nplayfield;0;999999999;9\n");

            Sudoku s = new Sudoku();
            s.Open(file);
            File.Delete(file);

            Assert.All(Cells(), p =>
            {
                Assert.Equal(saved.GetValue(p), s.GetValue(p));
                Assert.Equal(saved.IsGiven(p), s.IsGiven(p));
            });
            // Solutions are compared by saving both games, since no public getter exposes them.
            Assert.Equal(Read(saved, "solution"), Read(s, "solution"));
        }

        [Fact]
        public void RememberRecall_PutsBackThePlayersDigits()
        {
            Sudoku s = NewGame();
            Position blank = Blank(s);
            s.Set(blank, 6);
            s.Remember();
            s.Delete(blank);

            s.Recall();

            Assert.Equal(6, s.GetValue(blank));
        }

        [Fact]
        public void Test_JudgesGivenCorrectAndFaulty()
        {
            Sudoku s = NewGame();
            Position blank = Blank(s);
            byte answer = Solution(s, blank);
            Position given = Given(s);

            Assert.Equal(Grid.CORRECT, s.Test(blank, answer));
            Assert.Equal(Grid.FAULTY, s.Test(blank, (byte)(answer % 9 + 1)));
            Assert.Equal(Grid.GIVEN, s.Test(given, s.GetValue(given)));
            // A given cell is judged GIVEN whether or not the digit matches it.
            Assert.Equal(Grid.GIVEN, s.Test(given, (byte)(s.GetValue(given) % 9 + 1)));
        }

        [Fact]
        public void Hint_LeavesTheDigitsThatRowColumnAndBoxDoNotHold()
        {
            Sudoku s = NewGame();
            Position p = Blank(s);
            // A blank in the same row is filled with its answer, so Hint must also exclude a
            // player's digit, not just givens.
            Position neighbour = Cells().First(q => q.y == p.y && q.x != p.x && !s.IsGiven(q));
            s.Set(neighbour, Solution(s, neighbour));

            var seen = Cells().Where(q => q.x == p.x || q.y == p.y || (q.x / 3 == p.x / 3 && q.y / 3 == p.y / 3))
                              .Select(q => (int)s.GetValue(q));
            var free = Enumerable.Range(1, 9).Except(seen);

            // Except keeps the first-seen order of 1 to 9. Hint's entries other than NONSET must
            // therefore be exactly the free digits in ascending order.
            Assert.Equal(free, s.Hint(p).Where(v => v != Grid.NONSET).Select(v => (int)v));
            Assert.DoesNotContain(s.GetValue(neighbour), s.Hint(p));
        }
    }
}
