namespace Controls.Internal {
    internal enum DrawPhase {
        Phase0,
        Phase1,
        Phase2,
        Phase3,
        Phase4,
        Phase5
    }
}
