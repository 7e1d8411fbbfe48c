/*
 * Tests drive the form the way a player would and check the game model underneath. A nested
 * subclass reaches the form's private field "s" by reflection, finds menu items by their text and
 * clicks them, and sends mouse-down and mouse-up pairs at pixel points computed for bar digits and
 * grid cells. Each test starts a game by choosing "Easy" and then reads cells through the Sudoku
 * object. The Read helper from SudokuTests inspects the saved playfield.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Sudoku.Tests
{
    public class SudokuFormTests
    {
        // The form as a player drives it: menu items by their text, drags by pixel.
        class PlayedForm : SudokuForm
        {
            public Sudoku Game
            {
                // GetField returns null if the form's field is no longer named "s", and the call
                // then throws a NullReferenceException.
                get { return (Sudoku)typeof(SudokuForm).GetField("s", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
            }

            public void Choose(string text)
            {
                Find(Menu.MenuItems, text).PerformClick();
            }

            static MenuItem Find(Menu.MenuItemCollection items, string text)
            {
                foreach (MenuItem item in items)
                {
                    // A depth-first search through submenus that returns the first item whose text
                    // matches, in menu order. If no item matches, it returns null and PerformClick
                    // in Choose throws.
                    MenuItem found = item.Text == text ? item : Find(item.MenuItems, text);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }

            public void Drag(int fromX, int fromY, int toX, int toY)
            {
                // The protected handlers are called directly with no move events in between, so a
                // drag is just this one down and up pair.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, fromX, fromY, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, toX, toY, 0));
            }

            // Drags digit from the bar onto the cell p.
            public void Place(byte digit, Position p)
            {
                // Bar digits sit 25 pixels apart at y 15, so digit 5 is at x 115 and digit 9 is at
                // x 215.
                Drag(15 + (digit - 1) * 25, 15, X(p), Y(p));
            }

            public void Move(Position from, Position to)
            {
                Drag(X(from), Y(from), X(to), Y(to));
            }

            static int X(Position p)
            {
                // Each cell centre lies in a 204-pixel span that starts at x 10, computed with
                // integer division. Column 0 gives 10 + 102 / 9 = 21, and column 8 gives 10 + 1734
                // / 9 = 202.
                return 10 + (204 * p.x + 102) / 9;
            }

            static int Y(Position p)
            {
                return 35 + (204 * p.y + 102) / 9;
            }
        }

        static Position[] Cells()
        {
            // Index i maps row-major to column i % 9 and row i / 9, so 10 becomes (1, 1).
            return Enumerable.Range(0, 81).Select(i => new Position(i % 9, i / 9)).ToArray();
        }

        [Fact]
        public void Start_ShowsAnEmptyGridThatEasyFillsWithGivens()
        {
            using (PlayedForm form = new PlayedForm())
            {
                Assert.All(Cells(), p => Assert.Equal(Grid.NONSET, form.Game.GetValue(p)));

                form.Choose("Easy");

                Assert.Contains(Cells(), p => form.Game.IsGiven(p));
                Assert.Contains(Cells(), p => !form.Game.IsGiven(p));
            }
        }

        [Fact]
        public void MoveDigit_DragsACellEvenAfterABarDigitWasDroppedOutsideTheGrid()
        {
            using (PlayedForm form = new PlayedForm())
            {
                form.Choose("Easy");
                Position[] blanks = Cells().Where(p => !form.Game.IsGiven(p)).ToArray();
                form.Place(5, blanks[0]);

                // This drags bar digit 9 to y 250, which is below the grid's span of 35 to 239.
                // The following cell drag must still move the 5.
                form.Drag(215, 15, 100, 250);
                form.Move(blanks[0], blanks[1]);

                Assert.Equal(Grid.NONSET, form.Game.GetValue(blanks[0]));
                Assert.Equal(5, form.Game.GetValue(blanks[1]));
            }
        }

        [Fact]
        public void Recall_PutsDigitsBackInTheSameGameButNotIntoANewOne()
        {
            using (PlayedForm form = new PlayedForm())
            {
                form.Choose("Easy");
                Position blank = Cells().First(p => !form.Game.IsGiven(p));
                form.Place(4, blank);
                Assert.Equal(4, form.Game.GetValue(blank));

                // Choosing Remember twice in a row must still leave the 4 recallable.
                form.Choose("Remember");
                form.Choose("Remember");
                form.Game.Delete(blank);
                form.Choose("Recall");
                Assert.Equal(4, form.Game.GetValue(blank));

                // After a new game, Recall must put no digits back. Every playfield digit read
                // from a save must stay NONSET.
                form.Choose("Easy");
                form.Choose("Recall");
                Assert.All(SudokuTests.Read(form.Game, "playfield").Cast<byte>(), v => Assert.Equal(Grid.NONSET, v));
            }
        }
    }
}
