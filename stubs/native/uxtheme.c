/* Stand-in for uxtheme.dll under Mono: Mono draws its own controls, there is no visual style
 * to set, so SetWindowTheme succeeds without doing anything. */
int SetWindowTheme(void *hwnd, const void *app_name, const void *id_list)
{
    return 0;
}
