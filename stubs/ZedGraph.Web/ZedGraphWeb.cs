// Stand-in for the ZedGraph.Web ZedGraphWeb control, written from the callers in this site. On render
// it makes a picture the size of the control, a MasterPane holding one GraphPane of the same size,
// lets the page fill it in the RenderGraph event, draws it and puts the PNG into the page as an
// <img> with a data: URL. With no RenderGraph handler it renders nothing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZedGraph.Web
{
    public delegate void ZedGraphWebControlEventHandler(ZedGraphWeb webObject, Graphics g, MasterPane pane);

    public class ZedGraphWeb : WebControl
    {
        private const int DefaultWidth = 400;
        private const int DefaultHeight = 300;
        private static readonly object EventRenderGraph = new object();

        public ZedGraphWeb()
            : base(HtmlTextWriterTag.Img)
        {
        }

        public event ZedGraphWebControlEventHandler RenderGraph
        {
            add { Events.AddHandler(EventRenderGraph, value); }
            remove { Events.RemoveHandler(EventRenderGraph, value); }
        }

        protected virtual void OnRenderGraph(Graphics g, MasterPane pane)
        {
            ZedGraphWebControlEventHandler handler = (ZedGraphWebControlEventHandler)Events[EventRenderGraph];
            if (handler != null)
                handler(this, g, pane);
        }

        // Width and Height in pixels; a unit that is not pixels, or none, gives the default size.
        private static int PixelSize(Unit unit, int defaultSize)
        {
            if (unit.IsEmpty || unit.Type != UnitType.Pixel || unit.Value < 1)
                return defaultSize;
            return (int)unit.Value;
        }

        private int PictureWidth
        {
            get { return PixelSize(Width, DefaultWidth); }
        }

        private int PictureHeight
        {
            get { return PixelSize(Height, DefaultHeight); }
        }

        // Draws the graph and returns it as PNG bytes, or null when no page code fills it in.
        private byte[] DrawPng()
        {
            if (Events[EventRenderGraph] == null)
                return null;
            int width = PictureWidth;
            int height = PictureHeight;
            RectangleF rect = new RectangleF(0, 0, width, height);
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    MasterPane master = new MasterPane(string.Empty, rect);
                    master.Add(new GraphPane(rect, string.Empty, string.Empty, string.Empty));
                    OnRenderGraph(g, master);
                    master.AxisChange(g);
                    master.Draw(g);
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            byte[] png = DrawPng();
            if (png == null)
                return;
            writer.AddAttribute(HtmlTextWriterAttribute.Src, "data:image/png;base64," + Convert.ToBase64String(png));
            writer.AddAttribute(HtmlTextWriterAttribute.Width, PictureWidth.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Height, PictureHeight.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
            base.Render(writer);
        }
    }
}
