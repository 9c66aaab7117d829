// NGUI stand-in
