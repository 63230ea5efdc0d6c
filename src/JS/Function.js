function OpenWindow(strUrl, strName)
{
    return window.open(strUrl, strName);
}
