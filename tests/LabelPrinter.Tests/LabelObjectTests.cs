/*
 * Tests of LabelObject hit-testing and geometry. Near tells whether a point lies on or close to an
 * object, and NearPoint returns the number of the handle at a point, or 0 for none. SetBound and
 * GetBound convert between a rectangle and the start and end points, and Clone copies an object.
 * The results depend on the ObjectName prefix, on rectangleclass (0 plain, 1 rounded, 2 ellipse)
 * and on fillRectangle.
 */
using System.Drawing;
using LabelPrinter;
using Xunit;

namespace LabelPrinter.Tests
{
    public class LabelObjectTests
    {
        /// <summary>
        /// SetBound(10, 10, 100, 60) places the corners at (10,10) and (110,70); CornerRadius 20
        /// only shapes the corners of the rounded kind.
        /// </summary>
        private static LabelObject Shape(string name, int rectangleclass, bool fill)
        {
            LabelObject o = new LabelObject { ObjectName = name, rectangleclass = rectangleclass, fillRectangle = fill, CornerRadius = 20 };
            o.SetBound(new Rectangle(10, 10, 100, 60));
            return o;
        }

        [Fact]
        public void Near_Line_HitsTheSegmentWithinHalfItsWidth()
        {
            // The segment runs along y = 0 from x 0 to 100: y 1 and -2 are close enough, y 5 is
            // not, and x 110 lies past the end.
            LabelObject line = new LabelObject(new Point(0, 0), new Point(100, 0)) { ObjectName = "ls_1" };
            Assert.True(line.Near(50, 1));
            Assert.True(line.Near(50, -2));
            Assert.False(line.Near(50, 5));
            Assert.False(line.Near(110, 0));
            // Handle 1 is the start point and 2 the end point; the middle of the line is no
            // handle.
            Assert.Equal(1, line.NearPoint(1, 1));
            Assert.Equal(2, line.NearPoint(100, 2));
            Assert.Equal(0, line.NearPoint(50, 0));
            // Both points at one place: the distance is NaN and nothing is hit.
            Assert.False(new LabelObject(new Point(5, 5), new Point(5, 5)) { ObjectName = "ls_2" }.Near(5, 5));
        }

        [Fact]
        public void Near_FilledShapes_HitInsideAndAtTheCornerHandles()
        {
            LabelObject plain = Shape("rect_1", 0, true);
            Assert.True(plain.Near(50, 40));
            // (8,8) lies 2 px outside the corner yet hits as the corner handle; (5,5) is too far
            // from it.
            Assert.True(plain.Near(8, 8));
            Assert.False(plain.Near(5, 5));
            // (15,13) is inside the plain rectangle.
            Assert.True(plain.Near(15, 13));

            LabelObject rounded = Shape("rect_2", 1, true);
            Assert.True(rounded.Near(50, 40));
            Assert.True(rounded.Near(11, 11));
            // The same (15,13) misses the rounded rectangle because a radius of 20 cuts that
            // corner away, while (11,11) still hits as the corner handle.
            Assert.False(rounded.Near(15, 13));

            LabelObject ellipse = Shape("rect_3", 2, true);
            // The ellipse has centre (60,40) and semi-axes 50 and 30; (15,15) gives (45/50)² +
            // (25/30)² = 0.81 + 0.69 = 1.5, which is above 1, so that point is outside.
            Assert.True(ellipse.Near(60, 40));
            Assert.True(ellipse.Near(11, 11));
            Assert.False(ellipse.Near(15, 15));
        }

        [Fact]
        public void Near_OpenShapes_HitOnlyTheOutline()
        {
            LabelObject plain = Shape("rect_1", 0, false);
            // Unfilled, only the edges count: (10,40) lies on the left edge and (50,11) is 1 px
            // below the top, while the centre misses.
            Assert.True(plain.Near(10, 40));
            Assert.True(plain.Near(50, 11));
            Assert.False(plain.Near(50, 40));

            LabelObject rounded = Shape("rect_2", 1, false);
            Assert.True(rounded.Near(50, 10));
            Assert.True(rounded.Near(110, 40));
            Assert.False(rounded.Near(50, 40));

            LabelObject ellipse = Shape("rect_3", 2, false);
            // (60,10) is the top of the ellipse and (10,40) its leftmost point; the centre is not
            // filled and (15,15) is off the outline.
            Assert.True(ellipse.Near(60, 10));
            Assert.True(ellipse.Near(10, 40));
            Assert.False(ellipse.Near(60, 40));
            Assert.False(ellipse.Near(15, 15));
        }

        [Fact]
        public void NearPoint_NumbersTheHandlesOfShapesAndBoxes()
        {
            LabelObject rect = Shape("rect_1", 0, false);
            // Corner handles run clockwise from the top left; a midpoint such as (60,10) gives 0
            // for a shape.
            Assert.Equal(1, rect.NearPoint(10, 10));
            Assert.Equal(2, rect.NearPoint(110, 10));
            Assert.Equal(3, rect.NearPoint(110, 70));
            Assert.Equal(4, rect.NearPoint(10, 70));
            Assert.Equal(0, rect.NearPoint(60, 10));

            // A "text:" object behaves as a box: its inside hits even unfilled, (111,71) still
            // finds corner 3, and edge midpoints are handles 5 top, 6 right, 7 bottom, 8 left.
            LabelObject box = Shape("text:1", 0, false);
            Assert.True(box.Near(50, 40));
            Assert.True(box.Near(8, 72));
            Assert.False(box.Near(5, 40));
            Assert.Equal(1, box.NearPoint(10, 10));
            Assert.Equal(3, box.NearPoint(111, 71));
            Assert.Equal(5, box.NearPoint(60, 10));
            Assert.Equal(6, box.NearPoint(110, 40));
            Assert.Equal(7, box.NearPoint(60, 70));
            Assert.Equal(8, box.NearPoint(10, 40));
            Assert.Equal(0, box.NearPoint(50, 40));
            // An object without a name is simply not hit.
            Assert.False(new LabelObject { ObjectName = null }.Near(0, 0));
        }

        [Fact]
        public void SetBoundAndGetBound_KeepTheBoxInEitherPointOrder()
        {
            LabelObject o = new LabelObject(new Point(10, 20), new Point(4, 8));
            // The points are given bottom-right first; GetBound still orders them into left 4, top
            // 8, right 10, bottom 20.
            Assert.Equal(Rectangle.FromLTRB(4, 8, 10, 20), o.GetBound());
            o.SetBound(new Rectangle(1, 2, 30, 40));
            Assert.Equal(new Point(1, 2), o.StartPoint);
            // The end point is (x + width, y + height): 1 + 30 = 31 and 2 + 40 = 42.
            Assert.Equal(new Point(31, 42), o.EndPoint);
            Assert.Equal(new Rectangle(1, 2, 30, 40), o.GetBound());
        }

        [Fact]
        public void Clone_IsADeepCopy()
        {
            LabelObject o = new LabelObject { ObjectName = "image:1", imagedata = new byte[] { 1, 2, 3 }, Xposition = 7 };
            o.Variables.Add(new CommonClass.Variable { id = 3, data = "abc" });
            LabelObject copy = o.Clone();
            Assert.Equal("image:1", copy.ObjectName);
            Assert.Equal(7, copy.Xposition);
            Assert.Equal("abc", copy.Variables[0].data);
            // Changing an array byte, replacing a list slot and adding an item on the copy leave
            // the original untouched, so the array and the list are both separate objects.
            copy.imagedata[0] = 9;
            copy.Variables[0] = new CommonClass.Variable { id = 3, data = "changed" };
            copy.Variables.Add(new CommonClass.Variable());
            Assert.Equal(1, o.imagedata[0]);
            Assert.Equal("abc", Assert.Single(o.Variables).data);
        }
    }
}
