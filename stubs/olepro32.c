/* Stand-in for Windows' olepro32.dll: OleTranslateColor for plain RGB OLE colours (0x00BBGGRR),
   which translate to themselves; system and palette colours give E_INVALIDARG. */
unsigned int OleTranslateColor(unsigned int oleColor, unsigned int palette, unsigned int *colorRef) {
    if (oleColor & 0xff000000u)
        return 0x80070057u;
    *colorRef = oleColor;
    return 0;
}
