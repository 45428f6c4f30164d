// One concept under several names: the other names as aliases (shared/DESIGN.md).
