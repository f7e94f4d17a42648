/*
 * Defines a hierarchy of immutable axis descriptions. Tissue kinds carry a depth range, a width
 * and a beam position, while time-motion kinds carry a sweep speed and a min–max range. Every
 * constructor writes Type after its base constructor has run, so the value left is the one set by
 * the most derived class, and that Type tells the exact kind. No constructor checks its ranges or
 * their order.
 */
using System;

namespace MelmeNix.Vid.Visuals {
    /// <summary>
    /// Type is the only member every kind shares; its protected setter lets each subclass
    /// constructor overwrite what its base wrote.
    /// </summary>
    public abstract class WELSAVOAlsarenPhysicalCoordinate {
        public WELSAVOPhysicalCoordinateType Type { get; protected set; }

        protected WELSAVOAlsarenPhysicalCoordinate() {
        }
    }

    public abstract class WELSAVOAlsarenTissuePhysicalCoordinate : WELSAVOAlsarenPhysicalCoordinate {
        public double DepthEnd { get; }
        public double DepthStart { get; }
        public double Width { get; }
        public double BeamPosition { get; }

        /// <summary>
        /// Parameters run depthEnd before depthStart, the reverse of the time-motion depth
        /// constructors below; swapping them still compiles because all of them are doubles.
        /// </summary>
        protected WELSAVOAlsarenTissuePhysicalCoordinate(
            double depthEnd, double depthStart,
            double width, 
            double beamPosition) {
            // Every concrete subclass shown overwrites this, so Tissue remains only on a subclass
            // that does not set its own.
            this.Type = WELSAVOPhysicalCoordinateType.Tissue;
            this.BeamPosition = beamPosition;
            this.Width = width;
            this.DepthStart = depthStart;
            this.DepthEnd = depthEnd;
        }
    }

    public abstract class WELSAVOAlsarenTimeMotionPhysicalCoordinate : WELSAVOAlsarenPhysicalCoordinate {
        public double SweepSpeed { get; }
        public double Max { get; }
        public double Min { get; }

        /// <summary>
        /// Takes max before min, and nothing checks that max exceeds min.
        /// </summary>
        protected WELSAVOAlsarenTimeMotionPhysicalCoordinate(double sweepSpeed, double max, double min) {
            this.Type = WELSAVOPhysicalCoordinateType.TimeMotion;
            this.Min = min;
            this.Max = max;
            this.SweepSpeed = sweepSpeed;
        }
    }

    /// <summary>
    /// Adds ZeroRadius to the tissue fields; WELSAVOAlsarenConvexTVTissuePhysicalCoordinate derives
    /// from this class too, so code handling this class also receives that kind.
    /// </summary>
    public class WELSAVOAlsarenConvexTissuePhysicalCoordinate : WELSAVOAlsarenTissuePhysicalCoordinate {
        public double ZeroRadius { get; private set; }
        public WELSAVOAlsarenConvexTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double zeroRadius) :
            base(depthEnd, depthStart, width, beamPosition) {
            this.Type = WELSAVOPhysicalCoordinateType.ConvexTissue;
            this.ZeroRadius = zeroRadius;
        }

    }

    public class WELSAVOAlsarenLinearTissuePhysicalCoordinate : WELSAVOAlsarenTissuePhysicalCoordinate {
        public double Steer { get; }
        public WELSAVOAlsarenLinearTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double steer) :
            base(depthEnd, depthStart, width, beamPosition) {
            this.Type = WELSAVOPhysicalCoordinateType.LinearTissue;
            this.Steer = steer;
        }

    }

    /// <summary>
    /// Keeps the current ZeroRadius and the two Original values side by side; nothing relates them,
    /// so all three are taken as given.
    /// </summary>
    public class WELSAVOAlsarenConvexTVTissuePhysicalCoordinate : WELSAVOAlsarenConvexTissuePhysicalCoordinate {
        public double OriginalZeroRadius { get; private set; }
        public double OriginalRocx { get; private set; }
        public WELSAVOAlsarenConvexTVTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double zeroRadius, double originalZeroRadius, double originalRocx) :
            base(depthEnd, depthStart, width, beamPosition, zeroRadius) {
            // Runs after the convex constructor has written ConvexTissue, so the final value is
            // ConvexTVTissue.
            this.Type = WELSAVOPhysicalCoordinateType.ConvexTVTissue;
            this.OriginalRocx = originalRocx;
            this.OriginalZeroRadius = originalZeroRadius;
        }

    }

    /// <summary>
    /// Derives from the convex type, not the linear one, so it carries ZeroRadius and has no Steer.
    /// Type checks with "is WELSAVOAlsarenConvexTissuePhysicalCoordinate" also match it.
    /// </summary>
    public class WELSAVOAlsarenLinearTVTissuePhysicalCoordinate : WELSAVOAlsarenConvexTissuePhysicalCoordinate {
        public WELSAVOAlsarenLinearTVTissuePhysicalCoordinate(double depthEnd, double depthStart, double width, double beamPosition, double zeroRadius) :
            base(depthEnd, depthStart, width, beamPosition, zeroRadius) {
            this.Type = WELSAVOPhysicalCoordinateType.LinearTVTissue;
        }

    }

    /// <summary>
    /// BaseLine is stored alongside Min and Max without any check that it lies between them.
    /// </summary>
    public class WELSAVOAlsarenDopplerPhysicalCoordinate : WELSAVOAlsarenTimeMotionPhysicalCoordinate {
        public double BaseLine { get; }
        public WELSAVOAlsarenDopplerPhysicalCoordinate(double sweepSpeed, double max, double min, double baseLine) : base(sweepSpeed, max, min) {
            this.Type = WELSAVOPhysicalCoordinateType.Doppler;
            this.BaseLine = baseLine;
        }
    }

    public class WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate : WELSAVOAlsarenTimeMotionPhysicalCoordinate {
        public double DepthStart { get; }
        public double DepthEnd { get; }

        /// <summary>
        /// The depth arguments come in start, end order here, unlike in the tissue constructors.
        /// </summary>
        public WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate(double sweepSpeed, double max, double min, double depthStart,
            double depthEnd) : base(sweepSpeed, max, min) {
            this.Type = WELSAVOPhysicalCoordinateType.TissueTimeMotion;
            this.DepthEnd = depthEnd;
            this.DepthStart = depthStart;
        }
    }

    /// <summary>
    /// For a new instance, Type becomes TimeMotion, then TissueTimeMotion, then MAM, which is the
    /// value it keeps.
    /// </summary>
    public class WELSAVOAlsarenMAMPhysicalCoordinate : WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate {
        public WELSAVOAlsarenMAMPhysicalCoordinate(double sweepSpeed, double max, double min, double depthStart,
            double depthEnd) : base(sweepSpeed, max, min, depthStart, depthEnd) {
            this.Type = WELSAVOPhysicalCoordinateType.MAM;
        }
    }

    /// <summary>
    /// Has the same fields as its base; only the Type value, PWV, tells it apart from a MAM or
    /// plain tissue time-motion coordinate.
    /// </summary>
    public class WELSAVOAlsarenPWVPhysicalCoordinate : WELSAVOAlsarenTissueTimeMotionPhysicalCoordinate {
        public WELSAVOAlsarenPWVPhysicalCoordinate(double sweepSpeed, double max, double min, double depthStart,
            double depthEnd) : base(sweepSpeed, max, min, depthStart, depthEnd) {
            this.Type = WELSAVOPhysicalCoordinateType.PWV;
        }
    }
}
