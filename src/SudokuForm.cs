/*
 * Shows a strip of nine digit images along the top and a 9x9 board below, and lets the player drag
 * digits between them. A mouse press records either a digit taken from the strip or a board cell,
 * and the release then uses that choice. The release places the digit, moves or copies a cell's
 * digit, or clears the cell when dropped off the board, then repaints and checks for a finished
 * puzzle. The menu starts, opens, saves or closes a game, and Remember/Recall snapshot the
 * player's entries. selectedNumber, selectedPosition and can_move carry state from press to
 * release and between games.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Sudoku
{
    public class SudokuForm : Form
    {
        /// <summary>
        /// Created in the constructor and disposed in Dispose.
        /// </summary>
        Graphics g;
        /// <summary>
        /// Indexed by digit minus one; used for the top strip and for given cells.
        /// </summary>
        Image[] numbers;
        /// <summary>
        /// Indexed by digit minus one; used for digits the player entered.
        /// </summary>
        Image[] user_numbers;
        Sudoku s;
        /// <summary>
        /// 0 means no digit is picked; 1 to 9 is the digit taken from the strip.
        /// </summary>
        byte selectedNumber;
        /// <summary>
        /// The board cell picked on mouse press, or null when none is picked.
        /// </summary>
        Position selectedPosition;
        /// <summary>
        /// Stays false until a game is generated or opened, and goes back to false once the puzzle
        /// is finished; while it is false, mouse releases are ignored.
        /// </summary>
        bool can_move;

        /// <summary>
        /// Keeping one delegate instance lets each -= remove exactly the handler that += attached.
        /// </summary>
        System.EventHandler recaller;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu;
        private MenuItem menuMain;
        private MenuItem menuNew;
        private MenuItem menuOpen;
        private MenuItem menuSave;
        private MenuItem menuClose;
        private MenuItem menuEasy;
        private MenuItem menuMedium;
        private MenuItem menuHard;
        private MenuItem menuImprobable;
        private MenuItem menuHelp;
        private MenuItem menuRemember;
        private MenuItem menuRecall;

        /// <summary>
        /// Konstruktor für das Program-Fenster
        /// </summary>
        public SudokuForm()
        {
            g = CreateGraphics();

            InitializeComponent();

            //Constructoren, um auf Mouse-Bewegungen innerhalb des SudokuGrids und das Beenden des Spiels zu reagieren
            Closing += new System.ComponentModel.CancelEventHandler(this.MyClose);
            menuClose.Click += new System.EventHandler(this.MenuHandler);
            menuEasy.Click += new System.EventHandler(this.MenuHandler);
            menuMedium.Click += new System.EventHandler(this.MenuHandler);
            menuHard.Click += new System.EventHandler(this.MenuHandler);
            menuImprobable.Click += new System.EventHandler(this.MenuHandler);
            menuSave.Click += new System.EventHandler(this.MenuHandler);
            menuOpen.Click += new System.EventHandler(this.MenuHandler);
            
            menuRemember.Click += new System.EventHandler(this.RememberState);
            // Created but not attached yet; RememberState attaches it, so Recall does nothing
            // until something has been remembered.
            recaller = new System.EventHandler(this.RecallState);

            this.Enabled = true;

            AddNumbers(g);

            // The new grid is all NONSET, so the board draws empty until a game starts.
            s = new Sudoku();

            MouseDown += new MouseEventHandler(this.MouseDowner);
            MouseUp += new MouseEventHandler(this.MouseReleaser);
        }

        void AddNumbers(Graphics g)
        {
            numbers = new Image[9];
            user_numbers = new Image[9];

            for (int i = 1; i < 10; i++)
            {
                // The bitmaps are loaded from the folder of the running module, as num1.bmp to
                // num9.bmp and user_num1.bmp to user_num9.bmp.
                String path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                string bitmapName = Path.Combine(path, "num" + i + ".bmp");
                string user_bitmapName = Path.Combine(path, "user_num" + i + ".bmp");

                numbers[i-1] = new Bitmap(bitmapName);
                user_numbers[i-1] = new Bitmap(user_bitmapName);
            }
        }

        void MouseDowner(Object sender, MouseEventArgs e)
        {
            // The top 25 pixels are the digit strip, where each image is 25 pixels wide starting
            // at x=5. For example, e.X=60 gives (55/25)+1 = 3, and e.X=240 gives 10, which is
            // reset to 0.
            if (e.Y < 25)
            {
                selectedNumber = (byte)((e.X - 5) / 25 + 1);
                if (selectedNumber > 9)
                {
                    selectedNumber = 0;
                }
                selectedPosition = null;
            }
            else if (e.X > 10 && e.X < 214 &&
                     e.Y > 35 && e.Y < 239)
            {
                // The board is 204 pixels square, starting at (10,35); scaling by 9/204 maps it to
                // 0..8. For example, e.X=100 gives 90*9/204 = 3, and e.X=213 gives 8.
                int x = (e.X - 10) * 9 / 204;
                int y = (e.Y - 35) * 9 / 204;

                selectedPosition = new Position(x, y);
                selectedNumber = 0;
            }
        }

        void MouseReleaser(Object sender, MouseEventArgs e)
        {
            if (!can_move)
            {
                return;
            }
            if (selectedNumber != 0 &&
                e.X > 10 && e.X < 214 &&
                e.Y > 35 && e.Y < 239)
            {
                int x = (e.X - 10) * 9 / 204;
                int y = (e.Y - 35) * 9 / 204;

                selectedPosition = new Position(x, y);

                // Grid.Set leaves given cells unchanged, so a drop onto a given has no effect.
                s.Set(selectedPosition, selectedNumber);
                selectedNumber = 0;
                // Clearing this keeps the move branch below from acting on the cell just filled.
                selectedPosition = null;
            }

            if (selectedPosition != null)
            {
                if (e.X < 10 || e.X >= 214 ||
                    e.Y < 35 || e.Y >= 239)
                {
                    // Only the player layer is cleared; Get returns the given first, so a given
                    // dragged off the board stays in place.
                    s.Delete(selectedPosition);
                    selectedNumber = 0;
                    selectedPosition = null;
                }
                else
                {
                    int x = (e.X - 10) * 9 / 204;
                    int y = (e.Y - 35) * 9 / 204;

                    Position p = new Position(x, y);

                    s.Move(selectedPosition, p);

                    selectedPosition = null;
                }
            }
            // The repaint is queued after any change, including a release that changed nothing.
            Invalidate();
            // Once every non-given cell matches the solution, Recall is unhooked and moves are
            // turned off, which freezes the board until the next game.
            if (s.CheckForFinish())
            {
                MessageBox.Show("Well done!");
                menuRecall.Click -= recaller;
                can_move = false;
            }
        }

        void MenuHandler(Object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(MenuItem))
            {
                MenuItem item = (MenuItem)sender;

                // Items are told apart by their text; the four difficulty names fall through to
                // default and are passed on as is to Grid.SetGiven.
                switch (item.Text)
                {
                    case "Close":
                        Close();
                        break;
                    case "Open":
                        OpenFileDialog openDialog = new OpenFileDialog();
                        openDialog.Filter = "Sudoku files|*.sdk";
                        if (openDialog.ShowDialog() == DialogResult.OK)
                        {
                            s.Open(openDialog.FileName);
                            can_move = true;
                        }
                        // Recall is unhooked even when the dialog is cancelled, so Remember has to
                        // be chosen again before Recall works.
                        menuRecall.Click -= recaller;
                        Invalidate();
                        break;
                    case "Save":
                        SaveFileDialog saveDialog = new SaveFileDialog();
                        saveDialog.Filter = "Sudoku files|*.sdk";
                        if (saveDialog.ShowDialog() == DialogResult.OK)
                        {
                            s.Save(saveDialog.FileName);
                        }
                        break;
                    default:
                        // The call blocks the window until a solution is generated and the givens
                        // are thinned out.
                        s.Generate(item.Text);
                        menuRecall.Click -= recaller;
                        can_move = true;
                        Invalidate();
                        break;
                }
            }
            
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The strip is drawn first, then the board lines and digits.
            DrawNumbers(e.Graphics);
            DrawGrid(e.Graphics);
        }

        void MyClose(Object sender, CancelEventArgs e)
        {
            DialogResult dr = MessageBox.Show(
                    "Are you sure?",
                    "Close Sudoku", 
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);

            if (dr == DialogResult.No)
            {
                e.Cancel = true;
            }
            else
            {
                // The handler is removed before closing again, so the second Closing event does
                // not ask the question a second time.
                Closing -= new CancelEventHandler(this.MyClose);
                Close();
            }
        }

        void RememberState(Object sender, EventArgs e)
        {
            s.Remember();
            // Recall only acts after something is remembered; the handler is taken off first so
            // that it is hooked once however often Remember is chosen.
            menuRecall.Click -= recaller;
            menuRecall.Click += recaller;
        }

        void RecallState(Object sender, EventArgs e)
        {
            // Only the player's entries are restored; the givens and the solution stay as they
            // are.
            s.Recall();
            Invalidate();
        }

        void DrawNumbers(Graphics g)
        {
            for (int i = 0; i < 9; i++)
            {
                // The 25-pixel spacing from x=5 matches the hit test in MouseDowner.
                g.DrawImage(numbers[i], 5 + i * 25, 5);
            }
        }

        void DrawGrid(Graphics g)
        {
            int y = 35;
            int x = 10;

            Pen pen = new Pen(Color.Black, 1);

            // This draws the outer square; the boxes are placed 67 pixels apart with a 2-pixel
            // inset. For example, box (1,2) starts at (79,171).
            int length = 204;

            g.DrawLine(pen, x, y, x + length, y);
            g.DrawLine(pen, x, y, x, y + length);
            g.DrawLine(pen, x + length, y, x + length, y + length); 
            g.DrawLine(pen, x, y + length, x + length, y + length);

            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    DrawBox(g, pen, 2 + i * 67 + x, 2 + j * 67 + y, i, j);
                }
            }
            pen.Dispose();
        }

        void DrawBox(Graphics g, Pen pen, int x, int y, int boxColumn, int boxRow)
        {
            // Cells are 21 pixels, so a box spans 63 pixels. The loop draws four lines each way,
            // and fills cells only on its first three passes.
            int length = 21;

            for (int i = 0; i < 4; i++)
            {
                g.DrawLine(pen, x + i * length, y, x + i * length, y + length * 3);
                g.DrawLine(pen, x, y + i * length, x + length * 3, y + i * length);

                if (i < 3)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        // j steps across and i down inside the box.
                        Position p = new Position(boxColumn * 3 + j, boxRow * 3 + i);

                        byte value = s.GetValue(p);

                        if (value != Grid.NONSET)
                        {
                            if (s.IsGiven(p))
                            {
                                // Values are 1 to 9, so value-1 indexes the image arrays; the
                                // 1-pixel offset keeps the image inside the cell lines.
                                g.DrawImage(numbers[value - 1], x + j * length + 1, y + i * length + 1);
                            }
                            else
                            {
                                g.DrawImage(user_numbers[value - 1], x + j * length + 1, y + i * length + 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Releases the Graphics that the constructor created with CreateGraphics.
                g.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuMain = new System.Windows.Forms.MenuItem();
            this.menuNew = new System.Windows.Forms.MenuItem();
            this.menuEasy = new System.Windows.Forms.MenuItem();
            this.menuMedium = new System.Windows.Forms.MenuItem();
            this.menuHard = new System.Windows.Forms.MenuItem();
            this.menuImprobable = new System.Windows.Forms.MenuItem();
            this.menuOpen = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuRemember = new System.Windows.Forms.MenuItem();
            this.menuRecall = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuMain);
            this.mainMenu.MenuItems.Add(this.menuHelp);
            // 
            // menuMain
            // 
            this.menuMain.MenuItems.Add(this.menuNew);
            this.menuMain.MenuItems.Add(this.menuOpen);
            this.menuMain.MenuItems.Add(this.menuSave);
            this.menuMain.MenuItems.Add(this.menuClose);
            this.menuMain.Text = "Menu";
            // 
            // menuNew
            // 
            this.menuNew.MenuItems.Add(this.menuEasy);
            this.menuNew.MenuItems.Add(this.menuMedium);
            this.menuNew.MenuItems.Add(this.menuHard);
            this.menuNew.MenuItems.Add(this.menuImprobable);
            this.menuNew.Text = "New";
            // 
            // menuEasy
            // 
            this.menuEasy.Text = "Easy";
            // 
            // menuMedium
            // 
            this.menuMedium.Text = "Medium";
            // 
            // menuHard
            // 
            this.menuHard.Text = "Hard";
            // 
            // menuImprobable
            // 
            this.menuImprobable.Text = "Improbable";
            // 
            // menuOpen
            // 
            this.menuOpen.Text = "Open";
            // 
            // menuSave
            // 
            this.menuSave.Text = "Save";
            // 
            // menuClose
            // 
            this.menuClose.Text = "Close";
            // 
            // menuHelp
            // 
            this.menuHelp.MenuItems.Add(this.menuRemember);
            this.menuHelp.MenuItems.Add(this.menuRecall);
            this.menuHelp.Text = "Help";
            // 
            // menuRemember
            // 
            this.menuRemember.Text = "Remember";
            // 
            // menuRecall
            // 
            this.menuRecall.Text = "Recall";
            // 
            // SudokuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu;
            this.Name = "SudokuForm";
            this.Text = "Sudoku";
            this.ResumeLayout(false);

        }
    }
}    
