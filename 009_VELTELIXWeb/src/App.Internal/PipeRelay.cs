namespace App.Internal
{
    class PipeRelay : IRemoteStore
    {
        public void SetValue(string key, string value)
        {
            PipeHost.pipe(key, value);
        }

        public object GetValue(string key)
        {
            return null;
        }

        public ProviderEntry[] GetItems(string name)
        {
            return null;
        }

        public string[] GetKeys(string name, int count)
        {
            return null;
        }
    }
}
