namespace RekisaLib.Text {
}
