/*
 * Holds one label element's full set of settings (barcode, text, circular text, line and
 * rectangle, image, RFID tag and printer choice) in a single serializable object, along with the
 * geometry used to hit-test and mark it on a drawing surface. StartPoint and EndPoint hold that
 * geometry. GetBound turns them into a normalised rectangle, and Near, NearPoint and DrawBound
 * build on it to test a click, find the resize handle under a point and paint the handles. The
 * ObjectName prefix chooses which kind of test each of those three methods applies. SetBound and
 * SetLinePoint write new points back, and Clone makes an independent deep copy by binary
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using static LabelPrinter.CommonClass;

namespace LabelPrinter
{
    /// <summary>
    /// Required by Clone, whose BinaryFormatter round trip walks every instance field. Any field
    /// holding an object whose type isn't marked serializable, such as an element of Variables,
    /// makes Serialize throw a SerializationException.
    /// </summary>
    [Serializable()]
    public class LabelObject
    {
        #region Data member
        /// <summary>
        /// Grab margin in pixels that Near adds around filled shapes and around objects with
        /// neither name prefix. Being static, it is shared by every instance and is not carried
        /// through Clone's serialization.
        /// </summary>
        public static int HalfGrab = 3;

        /// <summary>
        /// The prefix of this name selects the object's kind for Near, NearPoint and DrawBound.
        /// Names beginning ls_ are treated as line segments, rect_ as rectangles or ellipses, and
        /// any other name as a plain box with eight handles.
        /// </summary>
        public string ObjectName = "";
        public string objectdata = "";
        public bool enable = true;
        public int id = 1;
        public bool disallowprint;
        public bool disallowdrag;

        //common drawing Attribute
        public Point StartPoint = new Point(0, 0);
        /// <summary>
        /// StartPoint and EndPoint are the geometry all editing methods work from. They may lie in
        /// either order, because GetBound sorts them into a top-left and a bottom-right corner.
        /// </summary>
        public Point EndPoint = new Point(0, 0);
        /// <summary>
        /// Written only by SetBound. GetBound derives its result from StartPoint and EndPoint and
        /// never reads this field, so Bound no longer matches the points after SetLinePoint.
        /// </summary>
        public Rectangle Bound;
        /// <summary>
        /// Each Color field here and below has an int Argb twin, and no method in this class reads
        /// or updates either member of a pair.
        /// </summary>
        public Color BackColor = Color.White;
        public int BackColorArgb = -1;
        public Color ForeColor = Color.Black;
        public int ForeColorArgb = -16777216;
        public DashStyle LineStyle;
        /// <summary>
        /// Integer pixel width that Near halves to get its hit tolerance. The constructors set it
        /// to 4, so the default tolerance is 2. It is separate from the float lineWidth further
        /// down.
        /// </summary>
        public int LineWidth;
        /// <summary>
        /// Radius passed to DrawRoundGraphicsPath when hit-testing rounded rectangles. The
        /// constructors set it to 10, and the float cornerRadius further down is not read by any
        /// method in this class.
        /// </summary>
        public int CornerRadius;

        //common position
        public float Xposition = 2;
        /// <summary>
        /// From here through the printer fields, the settings are plain stored data except
        /// objectclass's neighbours rectangleclass and fillRectangle, which Near reads. The others
        /// only take part in Clone.
        /// </summary>
        public float Yposition = 2;

        //barcode parameter
        public string barcodekind = "CODE128";            //bar kind
        public string codedata = "";                //code data
        public string datachild_IDs = "";
        /// <summary>
        /// Clone copies this list and every Variable in it into new instances, so edits to a
        /// clone's variables don't reach the source object.
        /// </summary>
        public List<Variable> Variables = new List<Variable>();
        public float barcodescale = 1;
        public float barcodeheight = 10;
        public float barcodeWidth;      
        public float barcodetextWidth;  
        public int direction;       
        public int errorcorrection; 
        public int charencoding;        
        public int qrversion;           
        public int code39widthratio = 3;
        public bool code39startchar = true;
        public int barcodealign;
        public Color barcodecolor = Color.Black;
        public int barcodecolorArgb = -16777216;
        public int pdf417_rows;     
        public int pdf417_columns;      
        public int pdf417_rows_auto = 3;    
        public int pdf417_columns_auto = 1; 
        public int datamatrixShape;     
        public int baradjustvalue;

        //text parameter
        public int textposition;        //文本位置
        public float textoffset;    
        public int textalign = 2;
        public bool textusetemplate;    //是否使用模板
        public string texttemplate = "";   //模板
        public string textfont = "Arial";   //字体
        public int fontstyle;       //字形
        public float fontsize = 10; //文字大小
        public int fontscale = 1;   //字体缩放比例
        public bool blackbackground;    
        public float chargap;
        public float charHZoom = 1; 
        public int texttype;        //文本显示类型
        public int texttextalign;   //水平对齐方式
        public int texttextvalign;  //垂直对齐方式
        public float textwidth = 10;    //文本框宽度
        public int textwidthbeyound;    
        public Color textcolor = Color.Black;
        public int textcolorArgb = -16777216;
        public bool textoutline;    
        public int textoutline_lineWidth = 1;
        public int textoutline_lineStyle;
        public Color textoutline_lineColor = Color.Black;
        public int textoutline_lineColorArgb = -16777216;
        public int linegapindex;    //间距选项
        public float linegap;   

        //circular text parameter
        public float circularradius = 2;
        public int textradian = 360;    //圆周文本弧度大小
        public int textstartangle;
        public int rewindingdirection;      
        public int literaldirection;


        //line parameter
        public int objectclass = 1;
        public int lineclass = 1;
        /// <summary>
        /// Near handles 0 and 1 explicitly and treats every other value, not just 2, as an ellipse.
        /// </summary>
        public int rectangleclass;      //rectangle class,0 line rectangle, 1 radius-corner rect, 2 ellipse
        public float cornerRadius = 2;
        public float startXposition = 1;
        public float startYposition = 1;
        public float endXposition = 3;     
        public float endYposition = 3;
        public float lineWidth = (float)0.4;
        public int lineDashStyle;
        public Color lineColor = Color.Black;
        public int lineColorArgb = -16777216;
        /// <summary>
        /// Switches Near between a test of the solid interior and a test of only a band around the
        /// outline.
        /// </summary>
        public bool fillRectangle;

        //image parameter
        public string imagename = "";
        public int imagefilesource;     
        public string imagefilepath = "";     
        /// <summary>
        /// Clone gives the copy its own array, so writing into a clone's image bytes leaves the
        /// source untouched.
        /// </summary>
        public byte[] imagedata;
        public float scale = 1;     
        public float hscale = 1;        
        public float vscale = 1;        
        public bool aspectRatio = true; 
        public bool imagefixedsize;     
        public float imagefixedwidth = 1;   
        public float imagefixedheight = 1;  
        public int BWvalue = 180;   
        public int imagekind;
        public bool transparent = true; 

        //RFID parameter
        public int RFIDEncodertype;     
        public int RFIDDatablock;       
        public int RFIDDatatype;        
        public int RFIDTextencoding;
        public int DataAlignment;
        public int RFIDerrortimes = 2;  
        public bool ReadIDOnly;         
        public bool ReadIDOnly_failuePrint; 
        public bool ReadIDRepeatedlyReport;     
        public int ReadIDOnly_type;     
        public int ReadIDStringSplit;
        public int ReadIDProcess;
        public int ReadIDTimeout = 1000;        
        public bool ReadIDSave2File;            
        public string ReadIDSave2File_path="";
        public string ReadIDSave2FileFormat="";
        public bool ReadIDPost2URL;
        public string ReadIDPost2URL_URL = "https://www.labelserver.example";
        public int RFIDepccontrol;
        public int RFIDusercontrol;
        public int RFIDtidcontrol;
        public int RFIDaccesspwdcontrol;
        public int RFIDkillpwdcontrol;
        public string RFIDaccessnewpwd = "00000000";   
        public string RFIDaccessoldpwd = "00000000";    
        public bool usekillpwd;     
        public string RFIDkillpwd = "00000000";         
        public bool accesspwdfromdatabase;
        public int accesspwdfield = -1;
        public bool oldpwdfromdatabase;     
        public int oldpwdfield = -1;        
        public bool killpwdfromdatabase;
        public int killpwdfield = -1;       
        public bool Datalengthdoublewords;  
        public int RFIDuser0control;        
        public int RFIDuser1control;        
        public int RFIDuser2control;        
        public int RFIDuser3control;        
        public int RFIDsecuritycontrol;     
        public string RFIDuser0newreadpwd = "00000000";     
        public string RFIDuser1newreadpwd = "00000000";     
        public string RFIDuser2newreadpwd = "00000000";     
        public string RFIDuser3newreadpwd = "00000000";     
        public bool RFIDuser0resetreadpwd;  
        public bool RFIDuser1resetreadpwd;  
        public bool RFIDuser2resetreadpwd;  
        public bool RFIDuser3resetreadpwd;  
        public string RFIDuser0oldwritepwd = "00000000";            
        public string RFIDuser1oldwritepwd = "00000000";            
        public string RFIDuser2oldwritepwd = "00000000";            
        public string RFIDuser3oldwritepwd = "00000000";            
        public string RFIDuser0newwritepwd = "00000000";            
        public string RFIDuser1newwritepwd = "00000000";            
        public string RFIDuser2newwritepwd = "00000000";            
        public string RFIDuser3newwritepwd = "00000000";            
        public int RFIDOption;
        public int RFIDdatalength = 2;
        public string RFIDuserdatareadpwd = "00000000";
        public int Authenticationkey = 1;
        public int Authenticationproperty;
        public string Authenticationfactor = "FFFFFFFFFFFF";
        public bool UMFIenable;
        public bool GMenable;
        public int GMmodel = 1;         
        public int HFstartblock;        
        public int HFmodulepower;       
        public bool HFlocklabel;        
        public int HFlabeltype;     
        public bool HFreadverifylabel;  

        //14443A Tag Data parameter
        public bool Encrypt14443A;
        public int Sector14443A = 1;        
        public int KEYAB14443A; 
        public string KEYAnewpwd = "";      
        public string KEYAoldpwd = "FFFFFFFFFFFF";
        public string KEYBnewpwd = "";      
        public string KEYBoldpwd = "FFFFFFFFFFFF";
        public bool Encrypt14443AControl;   
        public string Encrypt14443AControlvalue = "FF078069";

        //15693 Tag Data parameter
        public int Controlarea15693;        
        public string Controlvalue15693 = "74C70000";

        //printer information
        public string Specifiedprintername = "";    
        public string Specifiedprinterport = "";

        #endregion

        #region creator
        /// <summary>
        /// Field initializers run before this body. LineWidth and CornerRadius get their defaults
        /// here rather than at their declarations, so each constructor has to set them.
        /// </summary>
        public LabelObject()
        {
            StartPoint = new Point(0,0);
            EndPoint = new Point(0,0);
            LineWidth = 4;
            CornerRadius = 10;
        }

        /// <summary>
        /// Takes the two defining corners in either order, since GetBound normalises them later.
        /// </summary>
        public LabelObject(Point start, Point end)
        {
            this.StartPoint = start;
            this.EndPoint = end;
            LineWidth = 4;
            CornerRadius = 10;
        }
        #endregion

        #region Method
        /// <summary>
        /// Stores bound and rewrites the points as its top-left and bottom-right corners. For a
        /// bound with non-negative width and height, a later GetBound returns the same rectangle.
        /// </summary>
        public void SetBound(Rectangle bound)
        {
            Bound = bound;
            StartPoint = new Point(bound.Left,bound.Top);
            EndPoint = new Point(bound.Right,bound.Bottom);
        }

        /// <summary>
        /// Builds the normalised bounding rectangle from the two points, whichever way round they
        /// are. Example: Start (50,40) and End (10,20) give left 10, top 20, right 50 and bottom
        /// 40, which is Rectangle (10,20,40,20).
        /// </summary>
        public Rectangle GetBound()
        {
            int left = StartPoint.X < EndPoint.X ? StartPoint.X : EndPoint.X;
            int top = StartPoint.Y < EndPoint.Y ? StartPoint.Y : EndPoint.Y;
            int right = StartPoint.X < EndPoint.X ? EndPoint.X : StartPoint.X;
            int bottom = StartPoint.Y < EndPoint.Y ? EndPoint.Y : StartPoint.Y;

            return Rectangle.FromLTRB(left,top,right,bottom);
        }

        /// <summary>
        /// Tests whether (x,y) hits the object. Lines use the perpendicular distance to the
        /// segment. Filled rect_ shapes use their area plus corner squares, unfilled ones a band
        /// around the outline, and other objects their bounds grown by HalfGrab. Any exception,
        /// including one from a null ObjectName, yields false.
        /// </summary>
        public bool Near(int x,int y)
        {
            try
            {
                if(this.ObjectName.StartsWith("ls_"))
                {
                    float A = this.EndPoint.Y - this.StartPoint.Y;
                    float B = this.EndPoint.X - this.StartPoint.X;
                    float C = B * this.StartPoint.Y - A * this.StartPoint.X;
                    // Signed perpendicular distance from (x,y) to the infinite line through both
                    // points. Example: Start (0,0) and End (10,0) give A = 0, B = 10 and C = 0, so
                    // dis = -y, and the click (5,1) gives -1. Equal points give 0/0, which is NaN,
                    // so every comparison below fails and the result is false.
                    double dis = (A * x - B * y + C) / Math.Sqrt(A * A + B * B);

                    // The tolerance is half the integer LineWidth, rounded down, with a floor of 1
                    // so that widths 0 and 1 still get a one-pixel band.
                    int nearpixel = this.LineWidth / 2;
                    if (nearpixel <1)
                    {
                        nearpixel = 1;
                    }
                    if (dis >= -nearpixel && dis <= nearpixel)
                    {
                        // The distance test alone accepts points anywhere along the infinite line,
                        // so the click must also fall inside the bound grown by the tolerance.
                        // Continuing the example with LineWidth 4, the bound (0,0,10,0) grows to
                        // (-2,-2,14,4). That contains (5,1), which hits. (20,0) has distance 0 but
                        // lies outside, so it misses.
                        RectangleF nearBound = this.GetBound();
                        nearBound.Inflate(nearpixel, nearpixel);
                        return nearBound.Contains(x, y);
                    }
                    else
                    {
                        return false;
                    }
                }
                else if(this.ObjectName.StartsWith("rect_"))
                {
                    if(this.fillRectangle)
                    {
                        if(this.rectangleclass == 0)
                        {
                            // For a filled plain rectangle, the whole area plus a HalfGrab margin
                            // on every side counts as a hit.
                            Rectangle bound = this.GetBound();
                            bound.Inflate(HalfGrab,HalfGrab);
                            using (Region regin = new Region(bound))
                            {
                                return regin.IsVisible(x,y);
                            }
                        }
                        else if(this.rectangleclass == 1)
                        {
                            Rectangle _rect = this.GetBound();
                            // Uses the int CornerRadius, which DrawRoundGraphicsPath clamps to a
                            // third of the shorter side. If that helper returns null, the
                            // AddRectangle calls below throw and the outer catch returns false.
                            GraphicsPath gp = DrawRoundGraphicsPath(_rect, this.CornerRadius);

                            Point p1 = new Point(_rect.Left,_rect.Top);
                            Point p2 = new Point(_rect.Right,_rect.Top);
                            Point p3 = new Point(_rect.Right,_rect.Bottom);
                            Point p4 = new Point(_rect.Left,_rect.Bottom);

                            // Each 1x1 rectangle at a bound corner grows by HalfGrab into a 7x7
                            // square; a corner at (10,10) gives (7,7,7,7). These squares keep the
                            // bound corners clickable although the rounded edge cuts them off the
                            // shape.
                            Rectangle r1 = new Rectangle(p1.X,p1.Y,1,1); 
                            Rectangle r2 = new Rectangle(p2.X,p2.Y,1,1);
                            Rectangle r3 = new Rectangle(p3.X,p3.Y,1,1);
                            Rectangle r4 = new Rectangle(p4.X,p4.Y,1,1);

                            r1.Inflate(HalfGrab,HalfGrab);
                            r2.Inflate(HalfGrab,HalfGrab);
                            r3.Inflate(HalfGrab,HalfGrab);
                            r4.Inflate(HalfGrab,HalfGrab);

                            gp.AddRectangle(r1);
                            gp.AddRectangle(r2);
                            gp.AddRectangle(r3);
                            gp.AddRectangle(r4);

                            // The using blocks dispose the path and the region however the method
                            // is left.
                            using (gp)
                            using (Region region = new Region(gp))
                            {
                                return region.IsVisible(x,y);
                            }
                        }
                        else //circle
                        {
                            Rectangle rect = this.GetBound();
                            GraphicsPath gp = new GraphicsPath();
                            // A filled ellipse inscribed in the bound. The corner squares added
                            // next lie outside the ellipse and keep the bound corners clickable.
                            gp.AddEllipse(rect); //circle 

                            Point p1 = new Point(rect.Left,rect.Top);
                            Point p2 = new Point(rect.Right,rect.Top);
                            Point p3 = new Point(rect.Right,rect.Bottom);
                            Point p4 = new Point(rect.Left,rect.Bottom);

                            Rectangle r1 = new Rectangle(p1.X,p1.Y,1,1); 
                            Rectangle r2 = new Rectangle(p2.X,p2.Y,1,1);
                            Rectangle r3 = new Rectangle(p3.X,p3.Y,1,1);
                            Rectangle r4 = new Rectangle(p4.X,p4.Y,1,1);

                            r1.Inflate(HalfGrab,HalfGrab);
                            r2.Inflate(HalfGrab,HalfGrab);
                            r3.Inflate(HalfGrab,HalfGrab);
                            r4.Inflate(HalfGrab,HalfGrab);

                            gp.AddRectangle(r1);
                            gp.AddRectangle(r2);
                            gp.AddRectangle(r3);
                            gp.AddRectangle(r4);
                            using (gp)
                            using (Region region = new Region(gp))
                            {
                                return region.IsVisible(x,y);
                            }
                        }
                    }
                    else
                    {
                        // For outline shapes, the hit band reaches nearpixel inside and nearpixel
                        // outside the drawn edge.
                        int nearpixel = this.LineWidth / 2;
                        if (nearpixel <1)
                        {
                            nearpixel = 1;
                        }

                        if(this.rectangleclass == 0)	//normal rectangle
                        {
                            // The hit area is the ring between two rectangles. Example: bound
                            // (0,0,100,50) with LineWidth 4 gives nearpixel 2, outer
                            // (-2,-2,104,54) and inner (2,2,96,46). A click at (50,1) lies in the
                            // ring and hits, while (50,25) lies inside inner and misses.
                            Rectangle outer,inner;
                            inner = outer = this.GetBound();
                            inner.Inflate(-nearpixel,-nearpixel);
                            outer.Inflate(nearpixel,nearpixel);

                            using (Region region = new Region(outer))
                            {
                                region.Exclude(inner);
                                return region.IsVisible(x,y);
                            }
                        }
                        else if(this.rectangleclass == 1) //radius-corner rect
                        {
                            Rectangle _rect = this.GetBound();
                            Rectangle inner,outer;
                            inner = outer = _rect;
                            inner.Inflate(-nearpixel,-nearpixel);
                            outer.Inflate(nearpixel,nearpixel);
                            // Both rounded outlines use the same CornerRadius, and each is clamped
                            // against its own rectangle's shorter side.
                            GraphicsPath gpInner = DrawRoundGraphicsPath(inner, this.CornerRadius);
                            GraphicsPath gpOuter = DrawRoundGraphicsPath(outer, this.CornerRadius);


                            Point p1 = new Point(_rect.Left,_rect.Top);
                            Point p2 = new Point(_rect.Right,_rect.Top);
                            Point p3 = new Point(_rect.Right,_rect.Bottom);
                            Point p4 = new Point(_rect.Left,_rect.Bottom);

                            Rectangle r1 = new Rectangle(p1.X,p1.Y,1,1); 
                            Rectangle r2 = new Rectangle(p2.X,p2.Y,1,1);
                            Rectangle r3 = new Rectangle(p3.X,p3.Y,1,1);
                            Rectangle r4 = new Rectangle(p4.X,p4.Y,1,1);

                            // Here the corner squares grow by nearpixel rather than HalfGrab, so
                            // their size follows the line width; LineWidth 4 gives 5x5 squares.
                            r1.Inflate(nearpixel,nearpixel);
                            r2.Inflate(nearpixel,nearpixel);
                            r3.Inflate(nearpixel,nearpixel);
                            r4.Inflate(nearpixel,nearpixel);

                            gpOuter.AddRectangle(r1);
                            gpOuter.AddRectangle(r2);
                            gpOuter.AddRectangle(r3);
                            gpOuter.AddRectangle(r4);

                            using (gpInner)
                            using (gpOuter)
                            using (Region region = new Region(gpOuter))
                            {
                                // Excluding only the inner path leaves the outer ring plus the
                                // corner squares as the hit area.
                                region.Exclude(gpInner);
                                return region.IsVisible(x,y);
                            }
                        }
                        else //circle
                        {
                            Rectangle rect = this.GetBound();
                            Rectangle inner = rect; 
                            Rectangle outer = rect;
                            inner.Inflate(-nearpixel,-nearpixel);
                            outer.Inflate(nearpixel,nearpixel);
                            GraphicsPath gpInner = new GraphicsPath();
                            GraphicsPath gpOuter = new GraphicsPath();
                            // Two ellipses inscribed in the shrunken and the grown bounds. Their
                            // difference is the band around the drawn ellipse.
                            gpInner.AddEllipse(inner);
                            gpOuter.AddEllipse(outer); //circle 

                            Point p1 = new Point(rect.Left,rect.Top);
                            Point p2 = new Point(rect.Right,rect.Top);
                            Point p3 = new Point(rect.Right,rect.Bottom);
                            Point p4 = new Point(rect.Left,rect.Bottom);

                            Rectangle r1 = new Rectangle(p1.X,p1.Y,1,1); 
                            Rectangle r2 = new Rectangle(p2.X,p2.Y,1,1);
                            Rectangle r3 = new Rectangle(p3.X,p3.Y,1,1);
                            Rectangle r4 = new Rectangle(p4.X,p4.Y,1,1);

                            r1.Inflate(nearpixel,nearpixel);
                            r2.Inflate(nearpixel,nearpixel);
                            r3.Inflate(nearpixel,nearpixel);
                            r4.Inflate(nearpixel,nearpixel);

                            gpOuter.AddRectangle(r1);
                            gpOuter.AddRectangle(r2);
                            gpOuter.AddRectangle(r3);
                            gpOuter.AddRectangle(r4);
                            using (gpInner)
                            using (gpOuter)
                            using (Region region = new Region(gpOuter))
                            {
                                region.Exclude(gpInner);
                                return region.IsVisible(x,y);
                            }
                        }
                    }                   
                }
                else
                {
                    // An object whose name has neither prefix hits anywhere inside its bound grown
                    // by HalfGrab on every side.
                    Rectangle bound = this.GetBound();
                    bound.Inflate(HalfGrab,HalfGrab);	//Inflate
                    using (Region regin = new Region(bound))
                    {
                        return regin.IsVisible(x,y);
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the number of the resize handle under (x,y), or 0 for none. Lines report 1 for
        /// StartPoint and 2 for EndPoint, matching SetLinePoint(int, Point). rect_ objects report
        /// corners 1 to 4, clockwise from top-left. Other objects add the top, right, bottom and
        /// left edge midpoints as 5 to 8. Exceptions give 0.
        /// </summary>
        public int  NearPoint(int x,int y)
        {
            try
            {
                if(this.ObjectName.StartsWith("ls_"))
                {
                    // Each handle box is 6x6, starting 3 pixels up and left of its point.
                    // Rectangle.Contains excludes the right and bottom edges, so a point at
                    // (10,10) is grabbed for x and y from 7 to 12. StartPoint is checked first, so
                    // it wins where both boxes overlap.
                    Rectangle d1 = new Rectangle(this.StartPoint.X - 3,this.StartPoint.Y - 3,6,6);
                    Rectangle d2 = new Rectangle(this.EndPoint.X - 3,this.EndPoint.Y - 3,6,6);
                    if(d1.Contains(x,y))
                    {
                        return 1;
                    }
                    else if(d2.Contains(x,y))
                    {
                        return 2;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if(this.ObjectName.StartsWith("rect_"))		
                {
                    Rectangle bd1 = this.GetBound();
                    Point p1 = new Point(bd1.Left,bd1.Top);
                    Point p2 = new Point(bd1.Right,bd1.Top);
                    Point p3 = new Point(bd1.Right,bd1.Bottom);
                    Point p4 = new Point(bd1.Left,bd1.Bottom);

                    Rectangle gp1 = new Rectangle(p1.X-3,p1.Y - 3,6,6);
                    Rectangle gp2 = new Rectangle(p2.X-3,p2.Y - 3,6,6);
                    Rectangle gp3 = new Rectangle(p3.X-3,p3.Y - 3,6,6);
                    Rectangle gp4 = new Rectangle(p4.X-3,p4.Y - 3,6,6);

                    if(gp1.Contains(x,y))
                    {
                        return 1;
                    }
                    else if(gp2.Contains(x,y))
                    {
                        return 2;
                    }
                    else if(gp3.Contains(x,y))
                    {
                        return 3;
                    }
                    else if(gp4.Contains(x,y))
                    {
                        return 4;
                    }
                    else return 0;
                }
                else
                {
                    Rectangle bd1 = this.GetBound();
                    Point p1 = new Point(bd1.Left,bd1.Top);
                    Point p2 = new Point(bd1.Right,bd1.Top);
                    Point p3 = new Point(bd1.Right,bd1.Bottom);
                    Point p4 = new Point(bd1.Left,bd1.Bottom);
                    // Midpoints use integer halves. For example, a bound (0,0,101,51) puts the top
                    // midpoint at (50,0) and the right one at (101,25).
                    Point p5 = new Point(bd1.Left+bd1.Width/2,bd1.Top);
                    Point p6 = new Point(bd1.Right,bd1.Top+bd1.Height/2);
                    Point p7 = new Point(bd1.Left+bd1.Width/2,bd1.Bottom);
                    Point p8 = new Point(bd1.Left,bd1.Top+bd1.Height/2);

                    Rectangle gp1 = new Rectangle(p1.X-3,p1.Y - 3,6,6);
                    Rectangle gp2 = new Rectangle(p2.X-3,p2.Y - 3,6,6);
                    Rectangle gp3 = new Rectangle(p3.X-3,p3.Y - 3,6,6);
                    Rectangle gp4 = new Rectangle(p4.X-3,p4.Y - 3,6,6);
                    Rectangle gp5 = new Rectangle(p5.X-3,p5.Y - 3,6,6);
                    Rectangle gp6 = new Rectangle(p6.X-3,p6.Y - 3,6,6);
                    Rectangle gp7 = new Rectangle(p7.X-3,p7.Y - 3,6,6);
                    Rectangle gp8 = new Rectangle(p8.X-3,p8.Y - 3,6,6);

                    // Boxes are tested in order and the first match wins, so on a small object
                    // whose boxes overlap, a corner takes priority over a midpoint.
                    if(gp1.Contains(x,y))
                    {
                        return 1;
                    }
                    else if(gp2.Contains(x,y))
                    {
                        return 2;
                    }
                    else if(gp3.Contains(x,y))
                    {
                        return 3;
                    }
                    else if(gp4.Contains(x,y))
                    {
                        return 4;
                    }
                    else if(gp5.Contains(x,y))
                    {
                        return 5;
                    }
                    else if(gp6.Contains(x,y))
                    {
                        return 6;
                    }
                    else if(gp7.Contains(x,y))
                    {
                        return 7;
                    }
                    else if(gp8.Contains(x,y))
                    {
                        return 8;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Paints blue 6x6 squares at the same spots NearPoint tests, which match what NearPoint
        /// grabs as long as bound equals GetBound(). Lines draw only their two endpoints and ignore
        /// bound, rect_ objects draw four corners, and other objects draw eight handles. Exceptions
        /// are swallowed, so a failed paint just stops.
        /// </summary>
        public void DrawBound(Graphics g,Rectangle bound)
        {
            try
            {
                if(this.ObjectName.StartsWith("ls_"))		
                {
                    Rectangle start = new Rectangle(StartPoint.X-3,StartPoint.Y-3,6,6);
                    Rectangle end = new Rectangle(EndPoint.X-3,EndPoint.Y-3,6,6);
                    using(SolidBrush b = new SolidBrush(Color.Blue))
                    {
                        g.FillRectangle(b,start);
                        g.FillRectangle(b,end);
                    }
                    return;
                }

                Point p1 = new Point(bound.Left,bound.Top);
                Point p2 = new Point(bound.Right,bound.Top);
                Point p3 = new Point(bound.Right,bound.Bottom);
                Point p4 = new Point(bound.Left,bound.Bottom);

                Rectangle r1 = new Rectangle(p1.X-3,p1.Y-3,6,6);
                Rectangle r2 = new Rectangle(p2.X-3,p2.Y-3,6,6);
                Rectangle r3 = new Rectangle(p3.X-3,p3.Y-3,6,6);
                Rectangle r4 = new Rectangle(p4.X-3,p4.Y-3,6,6);

                if(this.ObjectName.StartsWith("rect_"))
                {
                    using(SolidBrush b = new SolidBrush(Color.Blue))
                    {
                        g.FillRectangle(b,r1);
                        g.FillRectangle(b,r2);
                        g.FillRectangle(b,r3);
                        g.FillRectangle(b,r4);
                    }
                    return;
                }

                Point p5 = new Point(bound.Left+bound.Width/2,bound.Top);
                Point p6 = new Point(bound.Right,bound.Top+bound.Height/2);
                Point p7 = new Point(bound.Left+bound.Width/2,bound.Bottom);
                Point p8 = new Point(bound.Left,bound.Top+bound.Height/2);

                Rectangle r5 = new Rectangle(p5.X-3,p5.Y-3,6,6);
                Rectangle r6 = new Rectangle(p6.X-3,p6.Y-3,6,6);
                Rectangle r7 = new Rectangle(p7.X-3,p7.Y-3,6,6);
                Rectangle r8 = new Rectangle(p8.X-3,p8.Y-3,6,6);

                using(SolidBrush b = new SolidBrush(Color.Blue))
                {
                    g.FillRectangle(b,r1);
                    g.FillRectangle(b,r2);
                    g.FillRectangle(b,r3);
                    g.FillRectangle(b,r4);
                    g.FillRectangle(b,r5);
                    g.FillRectangle(b,r6);
                    g.FillRectangle(b,r7);
                    g.FillRectangle(b,r8);
                }

            }
            catch
            {}

        }


        /// <summary>
        /// Replaces both points in one call; Bound is not updated.
        /// </summary>
        public void SetLinePoint(Point start,Point end)
        {
            this.StartPoint = start;
            this.EndPoint = end;
        }

        /// <summary>
        /// PointNo follows NearPoint's numbering for lines: 1 moves StartPoint, 2 moves EndPoint,
        /// and any other value changes nothing.
        /// </summary>
        public void SetLinePoint(int PointNo,Point newPoint)
        {
            if(PointNo == 1)
            {
                this.StartPoint = newPoint;
            }
            else if(PointNo ==2)
            {
                this.EndPoint = newPoint;
            }
        }

        /// <summary>
        /// Builds a closed rounded-rectangle outline for r with corner radius r1. The caller owns
        /// the returned path and must dispose it, and gets null if building it throws.
        /// </summary>
        private GraphicsPath DrawRoundGraphicsPath(Rectangle r,int r1)
        {
            try
            {
                int width = r.Width;
                int height = r.Height; 
                // The radius is capped at a third of the shorter side, using integer division.
                // Example: r of 90x60 with r1 of 10 gives a cap of 20 and a radius of 10, while r
                // of 30x24 with r1 of 10 caps the radius at 8.
                int pixel = width<height?width:height;
                pixel /= 3;
                int pixel1 = r1<pixel?r1:pixel;
                GraphicsPath gp = new GraphicsPath();
                // Arcs run clockwise from the top-left corner, starting at 180, 270, 0 and 90
                // degrees, each in a box twice the radius across. All segments stay in one open
                // figure, so GraphicsPath joins any gap between one segment's end and the next
                // one's start with a straight line.
                gp.AddArc(r.X, r.Y, pixel1 * 2, pixel1 * 2, 180,90);
                gp.AddLine(r.X + pixel1, r.Y, r.Right - pixel1 * 2, r.Y);
                gp.AddArc(r.X + r.Width - pixel1 * 2, r.Y, pixel1 * 2, pixel1 * 2, 270, 90);
                gp.AddLine(r.Right, r.Y + pixel1 * 2, r.Right, r.Y + r.Height - pixel1 * 2);
                gp.AddArc(r.X + r.Width - pixel1 * 2, r.Y + r.Height - pixel1 * 2, pixel1 * 2, pixel1 * 2, 0, 90);
                gp.AddLine(r.Right - pixel1 * 2, r.Bottom, r.X + pixel1 * 2, r.Bottom);
                gp.AddArc(r.X, r.Bottom - pixel1 * 2, pixel1 * 2, pixel1 * 2, 90, 90);
                gp.AddLine(r.X, r.Bottom - pixel1 * 2, r.X, r.Y + pixel1 * 2);
                // Closing the figure lets a Region built from the path enclose its interior.
                gp.CloseFigure();
                return gp;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Deep copy made by an in-memory BinaryFormatter round trip, so every serialized field,
        /// including Variables and imagedata, lands in new objects. Deserialization doesn't run the
        /// constructors, so the copy keeps this object's values rather than their defaults. The
        /// static HalfGrab is not part of the stream.
        /// </summary>
        public LabelObject Clone()
        {
            object obj;
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memStream, this);
                // Rewinds so that Deserialize reads from the start of what Serialize just wrote.
                memStream.Seek(0, SeekOrigin.Begin);
                obj = binaryFormatter.Deserialize(memStream);
                memStream.Close();
            }
            // The as cast gives null instead of throwing if the stream ever yields another type.
            return obj as LabelObject;
        }
        #endregion
    }
}
