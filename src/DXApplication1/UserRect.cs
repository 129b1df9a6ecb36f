using System;
using System.Drawing;
using System.Windows.Forms;

namespace DXApplication1
{
    /// <summary>
    /// A red selection rectangle drawn over a PictureBox, with a grab square on each corner.
    /// Dragging inside it moves it, dragging a corner square resizes it from that corner, and it
    /// always stays inside the picture box.
    /// </summary>
    public class UserRect
    {
        public Rectangle rect;
        /// <summary>
        /// When a move pushes rect against an edge, true lets the edge cut it smaller, and false
        /// stops it at the edge with its size kept.
        /// </summary>
        public bool allowDeformingDuringMovement = false;
        public static bool imageCaptured = false;

        private PictureBox mPictureBox;
        private const int kose = 8; // köşe karelerinin boyu, ayrıca en küçük genişlik ve yükseklik
        private int tutulanKose = -1; // 0..3 tutulan köşe, -1 hiçbiri
        private bool tasiniyor = false;
        private Point oncekiNokta;

        public UserRect(Rectangle rect)
        {
            this.rect = rect;
        }

        public void SetPictureBox(PictureBox p)
        {
            mPictureBox = p;
            p.Paint += new PaintEventHandler(pictureBox_Paint);
            p.MouseDown += new MouseEventHandler(pictureBox_MouseDown);
            p.MouseMove += new MouseEventHandler(pictureBox_MouseMove);
            p.MouseUp += (sender, e) => { tutulanKose = -1; tasiniyor = false; };
        }

        // Sol üst, sağ üst, sol alt, sağ alt
        private Rectangle KoseKaresi(int i)
        {
            int x = i % 2 == 0 ? rect.Left : rect.Right;
            int y = i < 2 ? rect.Top : rect.Bottom;
            return new Rectangle(x - kose / 2, y - kose / 2, kose, kose);
        }

        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawRectangle(Pens.Red, rect);
            for (int i = 0; i < 4; i++)
                e.Graphics.FillRectangle(Brushes.Red, KoseKaresi(i));
        }

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            for (int i = 0; i < 4; i++)
                if (KoseKaresi(i).Contains(e.Location))
                    tutulanKose = i;
            tasiniyor = tutulanKose < 0 && rect.Contains(e.Location);
            oncekiNokta = e.Location;
        }

        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            Rectangle kutu = mPictureBox.ClientRectangle;
            if (tutulanKose >= 0)
            {
                // The held corner follows the mouse inside the box, and the opposite one stays.
                int x = Math.Max(kutu.Left, Math.Min(e.X, kutu.Right));
                int y = Math.Max(kutu.Top, Math.Min(e.Y, kutu.Bottom));
                int sol = rect.Left, ust = rect.Top, sag = rect.Right, alt = rect.Bottom;
                if (tutulanKose % 2 == 0) sol = Math.Min(x, sag - kose); else sag = Math.Max(x, sol + kose);
                if (tutulanKose < 2) ust = Math.Min(y, alt - kose); else alt = Math.Max(y, ust + kose);
                rect = Rectangle.FromLTRB(sol, ust, sag, alt);
            }
            else if (tasiniyor)
            {
                Rectangle yeni = rect;
                yeni.Offset(e.X - oncekiNokta.X, e.Y - oncekiNokta.Y);
                if (allowDeformingDuringMovement)
                {
                    yeni.Intersect(kutu);
                    if (yeni.Width >= kose && yeni.Height >= kose)
                        rect = yeni;
                }
                else
                {
                    yeni.X = Math.Max(kutu.Left, Math.Min(yeni.X, kutu.Right - yeni.Width));
                    yeni.Y = Math.Max(kutu.Top, Math.Min(yeni.Y, kutu.Bottom - yeni.Height));
                    rect = yeni;
                }
            }
            else
                return;
            oncekiNokta = e.Location;
            mPictureBox.Invalidate();
        }
    }
}
