/*
 * One inbox or outbox entry. GenericPagination can sort a list of these by any property, matched
 * by name without regard to case through reflection.
 */
using System;
using System.Collections.Generic;
using ServiceStack;

namespace DalmeRia.ServiceModel
{
    public class MailboxItem
    {
        public virtual string Id { get; set; }
        public virtual string Owner { get; set; }
        public virtual string Sender { get; set; }
        public virtual List<string> Recipients { get; set; }
        public virtual string Subject { get; set; }
        public virtual DateTime CreatedAt { get; set; }
        public virtual long Size { get; set; }
    }
}
