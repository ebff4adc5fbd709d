using System.Collections.Generic;
using BraroVan.Common.Ai;

namespace BraroVan.Document.Services
{
    /// <summary>Turns the resolved AI profiles into summary services, tried in order by FileSummaryWorker.</summary>
    public static class AiProviderChain
    {
        public static List<AiSummaryService> Build(AiSettings settings)
        {
            var chain = new List<AiSummaryService>();
            foreach (var p in AiProviderResolver.Resolve(settings))
            {
                // AiSummaryService only calls out with a key; a local endpoint (Ollama) takes any,
                // so a keyless local profile gets the conventional "ollama".
                var key = string.IsNullOrEmpty(p.ApiKey) ? "ollama" : p.ApiKey;
                chain.Add(new AiSummaryService(key, p.ApiUrl, p.Model, p.VisionModel, null, p.Kind));
            }
            return chain;
        }
    }
}
