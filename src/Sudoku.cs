/*
 * Wraps a single Grid and hands every game action from the window on to it. Generate must finish
 * building a full solution before SetGiven runs, because SetGiven copies that solution and then
 * blanks cells to make the puzzle. Open and Save read or write the same semicolon-separated text
 * format through Grid.FromFile and Grid.ToFile.
 */
using System.IO;

namespace Sudoku
{
    class Sudoku
    {
        Grid grid;

        public Sudoku()
        {
            grid = new Grid();
        }

        public void Generate(string difficulty)
        {
            // Builds a complete solved grid first; this call repeats random attempts until the
            // solver fills every cell.
            grid.Generate();
            // Copies the solution into the givens, then clears cells while the difficulty's limits
            // allow it.
            grid.SetGiven(difficulty);
        }

        /// <summary>
        /// The reader is closed even when FromFile throws.
        /// </summary>
        public void Open(string filename)
        {
            using (StreamReader file = new StreamReader(filename))
            {
                grid.FromFile(file);
                file.Close();
            }
        }

        public void Save(string filename)
        {
            // StreamWriter buffers its output, so the text only reaches the file once the writer
            // is closed or disposed here.
            using (StreamWriter file = new StreamWriter(filename))
            {
                grid.ToFile(file);
                file.Close();
            }
        }

        public int Test(Position p, byte v)
        {
            return grid.Test(p, v);
        }

        public byte [] Hint(Position p)
        {
            return grid.Hint(p);
        }

        public byte GetValue(Position p)
        {
            return grid.Get(p);
        }

        public bool IsGiven(Position p)
        {
            return grid.IsGiven(p);
        }

        public bool CheckForFinish()
        {
            return grid.IsFinished();
        }

        public void Set(Position p, byte value)
        {
            grid.Set(p, value);
        }

        public void Move(Position from, Position to)
        {
            grid.Move(from, to);
        }

        public void Delete(Position p)
        {
            grid.Delete(p);
        }

        public void Remember()
        {
            grid.Remember();
        }

        public void Recall()
        {
            grid.Recall();
        }
    }
}
