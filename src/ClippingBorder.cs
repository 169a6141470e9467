using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace client
{
    /// <summary>
    /// Border that clips its single child to its own rounded rectangle, so the child's corners
    /// never draw past the border's CornerRadius.
    /// </summary>
    public class ClippingBorder : Border
    {
        RectangleGeometry _clipRect = new RectangleGeometry();
        private object _oldClip;

        protected override void OnRender(DrawingContext dc)
        {
            // The clip is rebuilt on every render so it follows the child's current RenderSize and
            // any change to CornerRadius or BorderThickness.
            OnApplyChildClip();
            base.OnRender(dc);
        }


        // A border has only one child, a panel may have many. 
        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                // Only a real swap of children touches the clip bookkeeping; assigning the same
                // child again must not overwrite the cached clip with our own geometry.
                if (Child != value)
                {
                    if (Child != null)
                    {
                        // Restore the clip that was set on the old child (or remove our clip if there was none)
                        Child.SetValue(UIElement.ClipProperty, _oldClip);
                    }
                    if (value != null)
                    {
                        // Cache any clip property that the new child might have  
                        _oldClip = value.ReadLocalValue(UIElement.ClipProperty);
                    }
                    else
                    {
                        _oldClip = null;
                    }
                    base.Child = value;
                }
            }
        }


        //将其边框剪切为矩形
        protected virtual void OnApplyChildClip()
        {
            UIElement child = Child;

            if (child != null)
            {
                // Insetting the clip by half the border thickness can be computed as 
                // the width of the originating black pixel, minus half the area antialiased
                // since antialiased area is evenly split over the inside and outside.
                //剪辑由边框厚度的一半嵌入可以计算为原始黑色像素的宽度，减去一半抗锯齿的面积，因为抗锯齿面积平均分布在里面和外面。
                _clipRect.RadiusY = _clipRect.RadiusX = Math.Max(0.0, (CornerRadius.TopLeft - (BorderThickness.Left * 0.5)));
                // Example: CornerRadius.TopLeft 10 and BorderThickness.Left 4 give radius 8; a
                // border thicker than twice the radius clamps it to 0.
                _clipRect.Rect = new Rect(Child.RenderSize);
                child.Clip = _clipRect;
            }
        }
    }
}
