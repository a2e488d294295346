/*
 * Holds the settings for a stroked vector icon: path data, view-box size and stroke thickness.
 * Each setter stores its value and raises the base class's change notification only when the new
 * value differs from the current one.
 */
using System;

namespace Zenmevel.Views.Icons;


public class StrokeVectorIcon : IconBase {
    public StrokeVectorIcon() { }

    public StrokeVectorIcon(string data, int viewBoxSize, double strokeThickness = 2.0) {
        Data = data;
        ViewBoxSize = viewBoxSize;
        StrokeThickness = strokeThickness;
    }

    public string Data {
        get => mData;
        set {
            // Ordinal comparison treats null and empty as different, so switching between them
            // still notifies.
            if (string.Equals(mData, value, StringComparison.Ordinal)) return;
            mData = value;
            OnPropertyChanged(PropertyNames.Data);
        }
    }

    public int ViewBoxSize {
        get => mViewBoxSize;
        set {
            if (mViewBoxSize == value) return;
            mViewBoxSize = value;
            OnPropertyChanged(PropertyNames.ViewBoxSize);
        }
    }

    public double StrokeThickness {
        get => mStrokeThickness;
        set {
            // Exact double equality: NaN never equals itself, so assigning NaN notifies every
            // time.
            if (mStrokeThickness == value) return;
            mStrokeThickness = value;
            OnPropertyChanged(PropertyNames.StrokeThickness);
        }
    }

    private string mData;
    private int mViewBoxSize;
    /// <summary>
    /// Matches the constructor's default, so both constructors start at 2.0.
    /// </summary>
    private double mStrokeThickness = 2.0;
}
