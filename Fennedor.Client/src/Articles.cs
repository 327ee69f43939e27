/*
 * Payment article contracts: fetch one article by id or all of them, add one, or delete one by id.
 */
using System.Collections.Generic;

using ServiceStack;

namespace Fennedor.Client
{
    [Route("/payment/articles/{ArticleId}", "GET")]
    public class GetArticleRequest : IReturn<Article>
    {
        public virtual string ArticleId  {get; set;}
    }

    [Route("/payment/articles", "GET")]
    public class GetAllArticlesRequest : IReturn<IEnumerable<Article>>
    {
    }

    /// <summary>
    /// Inherits every Article field, so the posted article is the request body itself; IReturnVoid
    /// means no response body is expected.
    /// </summary>
    [Route("/payment/articles", "POST")]
    public class AddArticleRequest : Article, IReturnVoid
    {
    }

    [Route("/payment/articles/{ArticleId}", "DELETE")]
    public class DeleteArticleRequest : IReturnVoid
    {
        public virtual string ArticleId { get; set; }
    }
}
