namespace Controls.Internal {
    internal enum DrawPhase {
        Phase0,
        Phase1,
        Phase2,
        Phase3,
        Phase4,
        Phase5,
        // Names the callers use: major/minor tickmarks of horizontal and vertical linear scales and of circular scales.
        Vertical = Phase0, VerticalReversed = Phase1, Horizontal = Phase2, HorizontalReversed = Phase3, RangeTick = Phase4, Tick = Phase5
    }
}
